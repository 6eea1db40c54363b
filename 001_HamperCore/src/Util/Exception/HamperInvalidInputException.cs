/*
 * Carries a ResponseCode alongside the exception message, so a validation failure reports a
 * specific code. FieldValidator throws it, and the read-only response property exposes that code.
 */
using System;

using Hamper.Core.Comm;

namespace Hamper.Core.Util.Exception
{
    public class HamperInvalidInputException : System.Exception
    {
        #region private fields
        private ResponseCode _response;
        #endregion

        #region public methods
        public HamperInvalidInputException(ResponseCode response, string msg)
            : base(msg)
        {
            _response = response;
        }

        public ResponseCode response
        {
            get
            {
                return _response;
            }
        }
        #endregion
    }
}
