/*
 * Defines the request kinds a packet can name and the outcome codes a reply carries. HPacket
 * serializes them with Json.NET and sets no enum converter, so each value travels as its position
 * number. Reordering or inserting members therefore changes the numbers sent and the meaning of
 * the numbers received.
 */
namespace Hamper.Core.Comm
{
    public enum Command
    {
        ValidateLogin,
        InvalidateToken,
        AddCustomer,
        AddOrder,
        Auth,
        FetchOrder,
        FetchOrders,
        /// <summary>
        /// The command a new HPacket has when none is given.
        /// </summary>
        Invalid,
        RemoveCustomer,
        RemoveOrder,
        SendResetPasswordCode,
        ValidateResetPasswordCode,
        ResetCustomerPassword,
        AttemptVerifyCustomer,
        SendVerifyCustomerCode,
        FetchGarmentPrices,
        UpdateCustomer,
        ValidateBoxLogin,
        ApplyPromo,
        SendDebuggingInfo,
        CancelOrder,
        ValidateFacebookLogin,
        FetchZipCodes,
        FetchDeliveryServiceTimes,
        SendSupportMessage
    }

    public enum ResponseCode
    {
        SYS_DOWN,
        CUSTOMER_NOT_FOUND,
        ORDER_NOT_FOUND,
        INVALID_USERNAME,
        INVALID_PASSWORD,
        INVALID_AUTH,
        UNKNOWN,
        SUCCESS,
        CUSTOMER_EXISTS,
        CUSTOMER_NEED_PASSWORD,
        EXPIRED_TOKEN,
        /// <summary>
        /// Every packet DataProvider builds starts with this response, so callers get it back when
        /// no reply is decoded.
        /// </summary>
        NO_DB_RESPONSE,
        QUERY_EXCEPTION,
        INVALID_ORDER,
        EXPIRED_VALIDATION_CODE,
        INVALID_VALIDATION_CODE,
        CUSTOMER_NOT_VERIFIED,
        VERIFICATION_ATTEMPTS_LOCKED,
        INVALID_CODE,
        PROMO_PREVIOUSLY_USED,
        EXPIRED_PROMO_CODE,
        INVALID_INPUT_NAME,
        INVALID_INPUT_EMAIL,
        INVALID_INPUT_PASSWORD,
        INVALID_INPUT_PHONE_NUMBER,
        INVALID_INPUT_ADDRESS,
        INVALID_INPUT_ZIP_CODE,
        INCOMPATIBLE_DPL_VERSION
    }
}
