// Stand-in for the backend server (not part of the project): its database, kept in memory and
// seeded from seed.json, with the rules both protocols share (customers, codes, promos, orders,
// totals, cards). Callers hold Gate while they use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hamper.CoreV2.Enum;
using Hamper.Web.Models;
using Newtonsoft.Json;

namespace HamperServer
{
    public class Region : DeliveryMetadata
    {
        public List<string> zips = new List<string>();
    }

    public class FacebookUser
    {
        public string token, first_name, last_name, email;
    }

    public class Seed
    {
        public List<GarmentInfo> garments;
        public List<Region> regions;
        public string fallbackZip;
        public Hamper.Core.Models.DeliveryServiceTime v1DeliveryServiceTime;
        public int v1VerificationCode;
        public int codeLifetimeMinutes;
        public List<Promo> promos;
        public List<FacebookUser> facebookUsers;
        public List<Customer> customers;
        public List<Order> orders;
    }

    /// <summary>A code mailed to a customer: "verify" (new account) or "reset" (password).</summary>
    public class MailedCode
    {
        public int customerID, code;
        public string kind;
        public DateTime expireOn;
        public bool confirmed;
    }

    public class Store
    {
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public readonly object Gate = new object();
        public readonly Seed Seed;
        public readonly List<Customer> Customers = new List<Customer>();
        public readonly List<Order> Orders = new List<Order>();
        public readonly List<MailedCode> Codes = new List<MailedCode>();
        public readonly Dictionary<string, int> Tokens = new Dictionary<string, int>();
        public readonly Dictionary<int, HamperStripeCustomer> Cards = new Dictionary<int, HamperStripeCustomer>();
        public readonly List<string> SupportMessages = new List<string>();
        public readonly Dictionary<int, string> DebuggingInfo = new Dictionary<int, string>();

        /// <summary>
        /// Billing: a charge is declined unless this is set. Only a test's own call sets it; no
        /// option, variable or seed value does.
        /// </summary>
        public bool ChargesSucceed;

        private int nextCustomerID = 1, nextOrderID = 1, nextCardID = 1;
        private readonly Random random = new Random();

        public Store(string seedPath)
        {
            Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
            foreach (Customer c in Seed.customers)
            {
                AddCustomer(c, true, null);
            }
            foreach (Order o in Seed.orders)
            {
                string error;
                o.GarmentInfo = Lines(o.GarmentInfo, 0, out error);
                NewOrder(o);
            }
        }

        public static T Copy<T>(T o)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o, Json), Json);
        }

        #region customers and codes
        public Customer ById(int id)
        {
            return Customers.FirstOrDefault(c => c.customerID == id);
        }

        public Customer ByEmail(string email)
        {
            return string.IsNullOrEmpty(email) ? null
                : Customers.FirstOrDefault(c => string.Equals(c.email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public static string Digits(string phone)
        {
            return phone == null ? null : new string(phone.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Adds a customer (the caller checked the e-mail is free). A sign-up may arrive verified
        /// only for an e-mail that Facebook vouches for (or from the seed); every other new
        /// customer is mailed a code.
        /// </summary>
        public Customer AddCustomer(Customer c, bool trusted, int? code)
        {
            c.customerID = nextCustomerID++;
            c.email = c.email.Trim();
            c.phone_number = Digits(c.phone_number);
            c.createdOn = DateTime.UtcNow;
            c.lastLogin = null;
            c.verified = c.verified && (trusted || Seed.facebookUsers.Any(f => string.Equals(f.email, c.email, StringComparison.OrdinalIgnoreCase)));
            c.Order.Clear(); c.TempOrder.Clear(); c.UsedPromo.Clear();
            c.MobileDebuggingInfo = null; c.ResetPasswordCode = null;
            Customers.Add(c);
            if (!c.verified)
            {
                Mail(c, "verify", code);
            }
            return c;
        }

        /// <summary>Makes a new code of that kind, replacing an older one, and "mails" it to the console.</summary>
        public MailedCode Mail(Customer c, string kind, int? code)
        {
            Codes.RemoveAll(m => m.customerID == c.customerID && m.kind == kind);
            var m = new MailedCode
            {
                customerID = c.customerID, kind = kind, code = code ?? random.Next(100000, 1000000),
                expireOn = DateTime.UtcNow.AddMinutes(Seed.codeLifetimeMinutes)
            };
            Codes.Add(m);
            Console.WriteLine("[mail to {0}] your {1} code is {2}", c.email, kind == "verify" ? "verification" : "password reset", m.code);
            return m;
        }

        /// <summary>Checks a code the customer typed: null when it matches, else "invalid" or "expired".</summary>
        public string CheckCode(int customerID, int code, string kind, out MailedCode match)
        {
            match = Codes.FirstOrDefault(m => m.customerID == customerID && m.code == code && (kind == null || m.kind == kind));
            if (match == null)
            {
                return "invalid";
            }
            return match.expireOn < DateTime.UtcNow ? "expired" : null;
        }

        public void RemoveCustomer(Customer c)
        {
            foreach (Order o in Orders.Where(o => o.customerID == c.customerID).ToList())
            {
                Orders.Remove(o);
            }
            Codes.RemoveAll(m => m.customerID == c.customerID);
            foreach (var t in Tokens.Where(t => t.Value == c.customerID).ToList())
            {
                Tokens.Remove(t.Key);
            }
            Cards.Remove(c.customerID);
            DebuggingInfo.Remove(c.customerID);
            Customers.Remove(c);
        }
        #endregion

        #region promos
        public Promo FindPromo(string code)
        {
            return string.IsNullOrWhiteSpace(code) ? null
                : Seed.promos.FirstOrDefault(p => string.Equals(p.code, code.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Redemptions of the promo by the customer, over all of the customer's orders.</summary>
        public int PromoUses(int customerID, int promoID)
        {
            return Orders.Where(o => o.customerID == customerID && o.UsedPromo != null && o.UsedPromo.promoID == promoID)
                .Sum(o => o.UsedPromo.uses ?? 0);
        }

        /// <summary>Null when the customer may use the promo, else "invalid", "expired" or "used".</summary>
        public string PromoError(Promo p, int customerID)
        {
            if (p == null)
            {
                return "invalid";
            }
            if (p.expiration < DateTime.UtcNow)
            {
                return "expired";
            }
            return p.uses != null && PromoUses(customerID, p.promoID) >= p.uses ? "used" : null;
        }

        /// <summary>
        /// A save that carries a promo redeems it: on an order without one it is attached when the
        /// customer may use it; on the order that holds it, it counts one more use. An order keeps
        /// the promo it holds until it is cancelled or removed.
        /// </summary>
        public void RedeemPromo(Order o, Promo carried)
        {
            if (carried == null)
            {
                return;
            }
            if (o.UsedPromo == null)
            {
                if (PromoError(carried, o.customerID) == null)
                {
                    o.UsedPromo = new UsedPromo { promoID = carried.promoID, customerID = o.customerID, orderID = o.orderID, uses = 1, Promo = carried };
                }
            }
            else if (o.UsedPromo.promoID == carried.promoID)
            {
                o.UsedPromo.uses = (o.UsedPromo.uses ?? 0) + 1;
            }
        }
        #endregion

        #region metadata
        public Region RegionOf(string zip)
        {
            return Seed.regions.FirstOrDefault(r => r.zips.Contains((zip ?? "").Trim()));
        }

        public List<string> Zips()
        {
            return Seed.regions.SelectMany(r => r.zips).ToList();
        }

        public GarmentInfo Garment(int id)
        {
            return Seed.garments.FirstOrDefault(g => g.id == id);
        }

        public DeliveryMetadataV2 DeliveryInfo(string zip)
        {
            Region r = RegionOf(zip);
            if (r == null)
            {
                return null;
            }
            var d = JsonConvert.DeserializeObject<DeliveryMetadataV2>(JsonConvert.SerializeObject(r));
            d.ZipCode = int.Parse(zip.Trim());
            var slots = new List<TimeSpan>();
            for (double h = r.OpenTime.Value / 100 + r.OpenTime.Value % 100 / 60.0; h + r.PickupWindow.Value <= r.CloseTime.Value / 100 + r.CloseTime.Value % 100 / 60.0; h += r.PickupWindow.Value)
            {
                slots.Add(TimeSpan.FromHours(h));
            }
            d.deliveryServiceTimeSlots = new DeliveryServiceTimeSlots { PickUp = slots, DropOff = slots };
            return d;
        }
        #endregion

        #region orders
        /// <summary>Order lines get the price list's name and price; lines with no count are dropped.</summary>
        public List<GarmentInfo> Lines(IEnumerable<GarmentInfo> sent, int orderID, out string error)
        {
            error = null;
            var lines = new List<GarmentInfo>();
            foreach (GarmentInfo g in sent ?? new List<GarmentInfo>())
            {
                GarmentInfo listed = Garment(g.id);
                if (listed == null)
                {
                    error = "Unknown garment " + g.id;
                }
                else if ((g.count ?? 0) > 0)
                {
                    lines.Add(new GarmentInfo { id = g.id, name = listed.name, price = listed.price, count = g.count, orderID = orderID });
                }
            }
            return lines;
        }

        public Order NewOrder(Order o)
        {
            o.orderID = nextOrderID++;
            foreach (GarmentInfo g in o.GarmentInfo)
            {
                g.orderID = o.orderID;
            }
            o.Customer = null;
            o.UsedPromo = null;
            Orders.Add(o);
            return o;
        }

        public Order OrderOf(int orderID, int customerID)
        {
            return Orders.FirstOrDefault(o => o.orderID == orderID && (customerID == 0 || o.customerID == customerID));
        }

        public static string StatusLabel(int statusID)
        {
            string name = ((Enums.OrderStatus)statusID).ToString();
            return string.Join(" ", name.Split('_').Select(w => w.Substring(0, 1) + w.Substring(1).ToLowerInvariant()));
        }

        /// <summary>Tax rate of the zip the order goes to; a zip not served is taxed as the fallback zip.</summary>
        public double TaxRate(Order o)
        {
            Customer c = ById(o.customerID);
            string zip = c == null ? null : o.addressIndex == 2 ? c.zip_2 : o.addressIndex == 3 ? c.zip_3 : c.zip_1;
            return (RegionOf(zip) ?? RegionOf(Seed.fallbackZip)).Tax;
        }

        /// <summary>
        /// The receipt's numbers: discount = percent of (subtotal + fee) or a fixed amount, or the
        /// referral credit when no promo; total = max(subtotal + fee - discount, 0) * (1 + tax),
        /// kept to 4 decimals as money.
        /// </summary>
        public OrderInfo Info(Order o)
        {
            decimal sub = o.GarmentInfo.Sum(g => (decimal)(g.price ?? 0) * (g.count ?? 0));
            decimal fee = o.deliveryFee ?? 0;
            Promo p = o.UsedPromo == null ? null : o.UsedPromo.Promo;
            decimal discount = p == null ? o.branchCredit
                : p.is_percentage == true ? (sub + fee) * (decimal)p.discount_amount / 100 : (decimal)p.discount_amount;
            double tax = TaxRate(o);
            return new OrderInfo
            {
                orderID = o.orderID,
                qty = (byte)Math.Min(255, o.GarmentInfo.Sum(g => g.count ?? 0)),
                subTotal = sub,
                isPercent = p == null ? (bool?)null : p.is_percentage,
                totalDiscount = discount,
                deliveryFee = fee,
                tax = tax,
                total = Math.Round(Math.Max(sub + fee - discount, 0) * (1 + (decimal)tax), 4),
                statusID = o.statusID,
                status_str = StatusLabel(o.statusID),
                pickup_date = o.pickup_date,
                dropoff_date = o.dropoff_date
            };
        }
        #endregion

        #region cards
        public HamperStripeCustomer Wallet(int customerID)
        {
            HamperStripeCustomer w;
            if (!Cards.TryGetValue(customerID, out w))
            {
                w = new HamperStripeCustomer { customer = "cus_" + customerID };
                Cards[customerID] = w;
            }
            return w;
        }

        /// <summary>
        /// Saves the card a Stripe token stands for. The stand-in's tokens carry the card:
        /// tok_BRAND_LAST4_MONTH_YEAR (e.g. tok_Visa_4242_12_2030); Stripe itself cannot be asked.
        /// </summary>
        public HamperStripeCard AddCard(int customerID, string token)
        {
            string[] p = (token ?? "").Split('_');
            int last4, month, year;
            if (p.Length != 5 || p[0] != "tok" || p[1] == "" || !int.TryParse(p[2], out last4) || p[2].Length != 4
                || !int.TryParse(p[3], out month) || month < 1 || month > 12 || !int.TryParse(p[4], out year)
                || new DateTime(year < 100 ? 2000 + year : year, month, 1).AddMonths(1) <= DateTime.UtcNow)
            {
                return null;
            }
            HamperStripeCustomer w = Wallet(customerID);
            var card = new HamperStripeCard(w.cards.Count == 0)
            {
                id = "card_" + nextCardID++, brand = p[1], last4 = last4, exp_month = month, exp_year = year < 100 ? 2000 + year : year
            };
            w.cards.Add(card);
            if (card.isDefault)
            {
                w.default_card = card.id;
            }
            return card;
        }

        public HamperStripeCard DeleteCard(int customerID, string cardID)
        {
            HamperStripeCustomer w = Wallet(customerID);
            HamperStripeCard card = w.cards.FirstOrDefault(c => c.id == cardID);
            if (card != null)
            {
                w.cards.Remove(card);
                if (card.isDefault)
                {
                    w.default_card = null;
                    if (w.cards.Count > 0)
                    {
                        w.cards[0].isDefault = true;
                        w.default_card = w.cards[0].id;
                    }
                }
            }
            return card;
        }
        #endregion
    }
}
