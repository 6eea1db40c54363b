using System;
using Hamper.Shared.UIHelpers;
using Hamper.Web.Models;
using System.Threading.Tasks;
using Hamper.Client.Api;
using Hamper.Client.Exception;
using System.Net;
using Newtonsoft.Json;
using Action = System.Action;

namespace Hamper.Shared.ViewModelsV2
{
    public class CustomerViewModelV2
    {
        private ViewModelUIDelegate uiDelegate;

        protected Customer _customer;
        private MobileDebuggingInfo mobileDebuggingInfo;
        private Boolean _didFacebookLogin;

        private Boolean _isNewCustomer;
        private Boolean _persistEmailPassword;
        private Boolean _didPullCustomerProfile;
        private Boolean _didPullCustomerAddresses;

        public CustomerViewModelV2(ViewModelUIDelegate uiDelegate)
        {
            this.uiDelegate = uiDelegate;
            _customer = new Customer();
            _didFacebookLogin = false;
            _isNewCustomer = false;
            _persistEmailPassword = false;
            _didPullCustomerProfile = false;
            _didPullCustomerAddresses = false;
        }

        #region <-- Customer Setters and Getters -->
        public int getCustomerId()
        {
            return _customer.customerID;
        }

        public string getFirstName()
        {
            return _customer.first_name;
        }

        public void setFirstName(string firstName)
        {
            _customer.first_name = firstName;
        }

        public string getLastName()
        {
            return _customer.last_name;
        }

        public void setLastName(string lastName)
        {
            _customer.last_name = lastName;
        }

        public string getCustomerFullName()
        {
            return getFirstName() + " " + getLastName();
        }

        public string getCustomerEmail()
        {
            return _customer.email;
        }

        public string getCustomerPassword()
        {
            return _customer.password;
        }

        public void setCustomerEmail(string email)
        {
            _customer.email = email;
        }

        public void setPassword(string loginPassword)
        {
            _customer.password = loginPassword;
        }

        public string getPhoneNumber()
        {
            return _customer.phone_number;
        }

        public string getPhoneNumberPretty()
        {
            if (_customer.phone_number.Length != 10)
            {
                throw new InvalidOperationException("invalid phone number format found..");
            }
            return "(" + _customer.phone_number[0] + _customer.phone_number[1] + _customer.phone_number[2] + ") " +
                _customer.phone_number[3] + _customer.phone_number[4] + _customer.phone_number[5] + " - " +
                _customer.phone_number[6] + _customer.phone_number[7] + _customer.phone_number[8] + _customer.phone_number[9];

        }

        public void setPhoneNumber(string phoneNumber)
        {
            _customer.phone_number = formatPhoneNumberAsClean(phoneNumber);
        }

        public string formatPhoneNumberAsClean(string phoneNumber)
        {
            return phoneNumber.Trim().Replace("(", "")
                .Replace(")", "")
                .Replace(" ", "")
                .Replace("-", "");
        }

        public string getHomeAddress()
        {
            return _customer.street_address_1;
        }

        public string getHomeApt()
        {
            return _customer.suite_1;
        }

        public string getHomeZip()
        {
            return _customer.zip_1;
        }

        public Boolean hasUsernameAndPassword()
        {
            return (!String.IsNullOrEmpty(this.getCustomerEmail()) && !String.IsNullOrEmpty(getCustomerPassword()));
        }

        public string getHomeAddressToDisplay()
        {
            if (String.IsNullOrEmpty(getHomeAddress()))
            {
                return "";
            }
            return "Home - " + getHomeAddress();
        }

        public string getOfficeAddress()
        {
            return _customer.street_address_2;
        }

        public string getOfficeSuite()
        {
            return _customer.suite_2;
        }

        public string getOfficeZip()
        {
            return _customer.zip_2;
        }

        public string getOfficeAddressToDisplay()
        {
            if (String.IsNullOrEmpty(getOfficeAddress()))
            {
                return "";
            }
            return "Work - " + getOfficeAddress();
        }

        public string getLastUsedCustomerZipCode(int lastUsedIndex)
        {
            if (_customer == null)
            {
                throw new InvalidOperationException("customer not yet fetched");
            }

            switch (lastUsedIndex)
            {
                case 1:
                    return _customer.zip_1;
                case 2:
                    return _customer.zip_2;
                case 3:
                    return _customer.zip_3;
                case 0:
                default:
                    return "77003";
            }
        }

        public Customer getBranchCustomerInfo()
        {
            return new Customer()
            {
                customerID = getCustomerId(),
                first_name = getFirstName(),
                last_name = getLastName(),
                phone_number = getPhoneNumber(),
                referralUrlAlias = _customer.referralUrlAlias
            };
        }

        public Boolean didFacebookLogin()
        {
            return _didFacebookLogin;
        }

        public Boolean isNewCustomer()
        {
            return _isNewCustomer;
        }

        #endregion

        #region <-- Network Operations -->

        public async Task ContactUs(string messageText, Action OnSuccessDataLoad, Action<String> OnErrorDataLoad)
        {
            try
            {
                await DataProviderApi.ContactUs(_customer.customerID, messageText);
                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                if (ex.HttpResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
                }

                String returnMessage = (ex.HttpResponse.Content.ReadAsStringAsync().Result).Replace("\"", "");
                OnErrorDataLoad(returnMessage);
            }
            catch (UnsupportedLoginTypeException)
            {
                OnErrorDataLoad("Oops, something went wrong");
            }
            catch (TaskCanceledException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception)
            {
                OnErrorDataLoad("Oops, something went wrong");
            }
        }

        public async void NativeLogin(LoginUIDelegate loginUIDelegate)
        {
            _didFacebookLogin = false;
            Login("native", loginUIDelegate);
        }

        public async void FacebookLogin(LoginUIDelegate loginUIDelgate)
        {
            _didFacebookLogin = true;
            Login("fb", loginUIDelgate);
        }

        private async void Login(String loginType, LoginUIDelegate loginUIDelegate, Boolean isRetry = false)
        {
            try
            {
                Customer customerReturned = await DataProviderApi.Login(new Customer()
                {
                    email = _customer.email,
                    password = _customer.password,
                    MobileDebuggingInfo = mobileDebuggingInfo
                },
                    loginType);

                _customer = customerReturned;

                _HandleLoginVerification(loginUIDelegate);
                _persistEmailPassword = true;
            }
            catch (HamperWebException ex)
            {
                // A token the server refuses is dropped and the login tried once more with a new
                // one; a second refusal is shown as an error.
                if (ex.HttpResponse.StatusCode == HttpStatusCode.Unauthorized && !isRetry)
                {

                    DataProviderApi.Reset();
                    Login(loginType, loginUIDelegate, true);
                    return;
                }

                String returnMessage = (ex.HttpResponse.Content.ReadAsStringAsync().Result).Replace("\"", "");
                loginUIDelegate.OnLoginError(returnMessage);
            }
            catch (HamperResponseException ex)
            {
                Client.Exception.HamperResponse.ExceptionType exType = ex.response.GetErrorType();
                if (exType == Client.Exception.HamperResponse.ExceptionType.IncompleteCustomerException)
                {
                    _customer = JsonConvert.DeserializeObject<Customer>(ex.response.GetErrorDescription().Replace("\\", ""), new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });

                    _isNewCustomer = true;

                    loginUIDelegate.OnCustomerNotFound();
                    return;
                }

                loginUIDelegate.OnLoginError(ex.response.GetErrorDescription());
            }
            catch (UnsupportedLoginTypeException)
            {
                loginUIDelegate.OnLoginError("Oops, something went wrong");
            }
            catch (TaskCanceledException)
            {
                loginUIDelegate.OnLoginError("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                loginUIDelegate.OnLoginError("Request Timed Out");
            }
            catch (Exception)
            {
                loginUIDelegate.OnLoginError("Oops, something went wrong");
            }
        }

        public async Task RequestResetPassword(string email, Action OnSuccessDataLoad, Action<String> OnErrorDataLoad)
        {
            try
            {
                _customer.customerID = await DataProviderApi.SendResetPasswordCode(email);
                _customer.email = email;

                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                var status = ex.HttpResponse.StatusCode;
                switch (status)
                {
                    case HttpStatusCode.BadRequest:
                        OnErrorDataLoad(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
                        break;
                    case HttpStatusCode.Unauthorized:
                        uiDelegate.OnUnauthorizedSignOut?.Invoke();
                        return;
                    default:
                        OnErrorDataLoad("Oops, something went wrong");
                        break;
                }
            }
            catch (TaskCanceledException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception)
            {
                OnErrorDataLoad("Oops, something went wrong");
            }
        }

        public async Task ConfirmResetPasswordCode(string code, Action OnSuccessDataLoad, Action<String> OnErrorDataLoad)
        {
            int codeInt = 0;
            try
            {
                codeInt = System.Convert.ToInt32(code);
            }
            catch (Exception ex)
            {
                await Task.Delay(500);
                OnErrorDataLoad("Invalid Code");
                return;
            }

            try
            {
                await DataProviderApi.ConfirmResetPasswordCode(
                    new ResetPasswordCode
                    {
                        customerID = this.getCustomerId(),
                        code = codeInt
                    }
                );

                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                var status = ex.HttpResponse.StatusCode;
                switch (status)
                {
                    case HttpStatusCode.BadRequest:
                        OnErrorDataLoad(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
                        break;
                    case HttpStatusCode.Unauthorized:
                        uiDelegate.OnUnauthorizedSignOut?.Invoke();
                        return;
                    default:
                        OnErrorDataLoad("Oops, something went wrong");
                        break;
                }
            }
            catch (TaskCanceledException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception)
            {
                OnErrorDataLoad("Oops, something went wrong");
            }
        }

        public async Task ResetPasswordCode(string password, string passwordConfirm, Action OnSuccessDataLoad, Action<String> OnErrorDataLoad)
        {
            if (String.IsNullOrEmpty(password) || String.IsNullOrEmpty(passwordConfirm))
            {
                await Task.Delay(500); //keep it
                OnErrorDataLoad("Please enter a valid password");
                return;
            }

            if (!password.Equals(passwordConfirm))
            {
                await Task.Delay(500); //keep it
                OnErrorDataLoad("Passwords do not match");
                return;
            }

            try
            {
                _customer.password = password;
                _persistEmailPassword = true;

                await DataProviderApi.ResetCustomerPassword(_customer);
                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                var status = ex.HttpResponse.StatusCode;
                switch (status)
                {
                    case HttpStatusCode.BadRequest:
                        OnErrorDataLoad(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
                        break;
                    case HttpStatusCode.Unauthorized:
                        uiDelegate.OnUnauthorizedSignOut?.Invoke();
                        return;
                    default:
                        OnErrorDataLoad("Oops, something went wrong");
                        break;
                }
            }
            catch (TaskCanceledException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception)
            {
                OnErrorDataLoad("Oops, something went wrong");
            }
        }

        public async Task SignUp(Action OnDataLoadSuccess, Action<String> OnDataLoadError)
        {
            try
            {
                _customer.verified = didFacebookLogin();

                await DataProviderApi.SignUp(_customer);
                _persistEmailPassword = true;
                _isNewCustomer = true;

                OnDataLoadSuccess();
            }
            catch (HamperWebException ex)
            {
                var status = ex.HttpResponse.StatusCode;
                switch (status)
                {
                    case HttpStatusCode.NotFound:
                        OnDataLoadError(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
                        break;
                    default:
                        OnDataLoadError("Oops, something went wrong");
                        break;
                }
            }
            catch (TaskCanceledException)
            {
                OnDataLoadError("Your request timed out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnDataLoadError("Oops, something went wrong");
            }
            catch (Exception)
            {
                OnDataLoadError("Oops, something went wrong");
            }
        }

        public void _HandleLoginVerification(LoginUIDelegate loginUIDelegate)
        {
            if (_customer.verified)
            {
                loginUIDelegate.OnLoginSuccess();
            }
            else
            {
                if (_customer.customerID == 0)
                {
                    throw new ArgumentException("no customer id");
                }

                loginUIDelegate.OnCustomerNotVerified();
            }
        }

        public async void VerifyCustomer(String code, Action OnVerifyCodeSuccess, Action<String> OnVerifyCodeError)
        {
            try
            {
                Int32 codeInt = System.Convert.ToInt32(code);
                bool isCustomerVerified = await DataProviderApi.ConfirmResetPasswordCode(
                    new ResetPasswordCode
                    {
                        customerID = _customer.customerID,
                        code = codeInt
                    }
                );

                _customer.verified = isCustomerVerified;

                if (isCustomerVerified)
                {
                    OnVerifyCodeSuccess();
                }
                else
                {
                    OnVerifyCodeError("Invalid code. Please try again");
                }
            }
            catch (FormatException)
            {
                OnVerifyCodeError("Invalid code. Please try again");
            }
            catch (HamperWebException ex)
            {
                OnVerifyCodeError(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
            }
            catch (TaskCanceledException)
            {
                OnVerifyCodeError("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnVerifyCodeError("Request Timed Out");
            }
            catch (Exception)
            {
                OnVerifyCodeError("Oops, something went wrong");
            }
        }

        #endregion


        public void Reset()
        {
            String tempEmail = _customer.email;
            String tempPassword = _customer.password;

            // reset customer 
            _customer = new Customer();

            if (!_didFacebookLogin && _persistEmailPassword)
            {
                _customer.email = tempEmail;
            }

            if (_persistEmailPassword)
            {
                _customer.password = tempPassword;
            }

            _didFacebookLogin = false;
            _isNewCustomer = false;
            _didPullCustomerProfile = false;
            _didPullCustomerAddresses = false;
            _persistEmailPassword = false;
        }

        /***********************
	 * Profile Fragment
	 *************************/
        public async Task GetCustomerProfile()
        {
            try
            {
                if (!_didPullCustomerProfile)
                {
                    _customer = await DataProviderApi.FetchCustomerProfile(_customer);
                    _didPullCustomerProfile = true;
                }

                if (uiDelegate.OnSuccessGetCustomerDetails != null)
                {
                    uiDelegate.OnSuccessGetCustomerDetails();
                }
            }
            catch (HamperWebException ex)
            {
                uiDelegate.ShowErrorDialogAction?.Invoke(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""), null);
            }
            catch (TaskCanceledException)
            {
                uiDelegate.ShowErrorDialogAction?.Invoke("Oops, something went wrong", null);
            }
            catch (System.Net.Http.HttpRequestException)
            {
                uiDelegate.ShowErrorDialogAction?.Invoke("Request Timed Out", null);
            }
            catch (Exception)
            {
                uiDelegate.ShowErrorDialogAction?.Invoke("Oops, something went wrong", null);
            }
        }

        public async Task UpdateAccount(string firstName, string lastName, string phoneNumber, Action OnDataLoadSuccess, Action<String> OnDataLoadError)
        {
            try
            {
                firstName = firstName.Trim();
                lastName = lastName.Trim();
                phoneNumber = formatPhoneNumberAsClean(phoneNumber);

                if (String.IsNullOrEmpty(firstName) || String.IsNullOrEmpty(lastName) || String.IsNullOrEmpty(phoneNumber) || phoneNumber.Length != 10)
                {
                    await Task.Delay(500); //keep it
                    OnDataLoadError("Oops, fill out all required fields");
                    return;
                }

                if (firstName.Equals(_customer.first_name) && lastName.Equals(_customer.last_name) && phoneNumber.Equals(_customer.phone_number))
                {
                    await Task.Delay(500);
                    OnDataLoadError(null);
                    return;
                }

                var temp = JsonConvert.DeserializeObject<Customer>(
                    JsonConvert.SerializeObject(_customer));

                temp.first_name = firstName;
                temp.last_name = lastName;
                temp.phone_number = phoneNumber;

                await DataProviderApi.Update(temp);
                _customer.first_name = firstName;
                _customer.last_name = lastName;
                _customer.phone_number = phoneNumber;

                OnDataLoadSuccess();
            }
            catch (HamperWebException ex)
            {
                OnDataLoadError(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
            }
            catch (TaskCanceledException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (Exception)
            {
                OnDataLoadError("Oops, something went wrong");
            }

        }

        public async Task UpdateAccount(string streetAddress, string zipCode, string suite, Int32 addressIndex, Action OnDataLoadSuccess, Action<String> OnDataLoadError)
        {
            try
            {
                streetAddress = streetAddress.Trim();
                zipCode = zipCode.Trim();
                suite = suite.Trim();

                if (String.IsNullOrEmpty(streetAddress) || String.IsNullOrEmpty(zipCode))
                {
                    await Task.Delay(500);  //keep it
                    OnDataLoadError("Oops, fill out all required fields");
                    return;
                }

                var customerUpdated = JsonConvert.DeserializeObject<Customer>(
                    JsonConvert.SerializeObject(_customer));

                switch (addressIndex)
                {
                    case 1:
                        if (streetAddress.Equals(_customer.street_address_1) && zipCode.Equals(_customer.zip_1) && suite.Equals(_customer.suite_1))
                        {
                            await Task.Delay(500);
                            OnDataLoadError(null);
                            return;
                        }
                        customerUpdated.street_address_1 = streetAddress;
                        customerUpdated.zip_1 = zipCode;
                        customerUpdated.suite_1 = suite;
                        break;
                    case 2:
                        if (streetAddress.Equals(_customer.street_address_2) && zipCode.Equals(_customer.zip_2) && suite.Equals(_customer.suite_2))
                        {
                            await Task.Delay(500);
                            OnDataLoadError(null);
                            return;
                        }
                        customerUpdated.street_address_2 = streetAddress;
                        customerUpdated.zip_2 = zipCode;
                        customerUpdated.suite_2 = suite;
                        break;
                    default:
                        await Task.Delay(500);  //keep it
                        OnDataLoadError("Oops, something went wrong");
                        return;
                }

                await DataProviderApi.Update(customerUpdated);
                switch (addressIndex)
                {
                    case 1:
                        _customer.street_address_1 = streetAddress;
                        _customer.zip_1 = zipCode;
                        _customer.suite_1 = suite;
                        break;
                    case 2:
                        _customer.street_address_2 = streetAddress;
                        _customer.zip_2 = zipCode;
                        _customer.suite_2 = suite;
                        break;
                    default:
                        OnDataLoadError("Oops, something went wrong");
                        return;
                }

                OnDataLoadSuccess();
            }
            catch (HamperWebException ex)
            {
                OnDataLoadError(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
            }
            catch (TaskCanceledException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (Exception)
            {
                OnDataLoadError("Oops, something went wrong");
            }
        }

        public async Task GetCustomerAddresses(Action OnDataLoadSuccess, Action<String> OnDataLoadError)
        {
            try
            {
                if (!_didPullCustomerAddresses)
                {
                    _customer = await DataProviderApi.FetchCustomerAddresses(_customer);
                    _didPullCustomerAddresses = true;
                }

                OnDataLoadSuccess();
            }
            catch (HamperWebException ex)
            {
                OnDataLoadError(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));
            }
            catch (TaskCanceledException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                OnDataLoadError("Request Timed Out");
            }
            catch (Exception)
            {
                OnDataLoadError("Oops, something went wrong");
            }
        }

        public async void SignOut()
        {
            Reset();
            DataProviderApi.Reset();
        }

    }
}
