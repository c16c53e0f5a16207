/*
 * Turns native error codes into HandleResult objects: code 0 becomes a success, and any other code
 * becomes a failure whose Message is the text SafeNativeMethods.ecUtl_GetErrorString gives for
 * that code. The generic builders keep the returned data on both paths, and the small factory
 * methods below set IsSuccess, Message and Data directly.
 */
using BradeTra.result;
using ElvaVia.EtherCAT;

namespace XREngineService.utils
{
    public static  class HandleResultUtils
    {
        /// <summary>
        /// Nothing in this class assigns it, so it stays 0, and a cmdIdx of 0 is the case that
        /// selects the caller's own message.
        /// </summary>
        private static int errorCmdIdx = 0;
        public static HandleResult BuildHandleResult(int errorCode)
        {
            if (errorCode == 0)
            {
                return SucessResult();
            }
            else
            {
                string err = SafeNativeMethods.ecUtl_GetErrorString(errorCode);
                return ErrorResult(err);
            }
        }
        public static HandleResult BuildHandleResult(int cmdIdx, int errorCode, string msgError)
        {
            if (errorCode == 0)
            {
                return SucessResult();
            }
            else
            {
                // Example: cmdIdx 0 with errorCode 5 returns msgError, while cmdIdx 3 with the
                // same code returns the native text for 5.
                if (cmdIdx == errorCmdIdx)
                {
                    return ErrorResult(msgError);
                }
                else
                {
                    string err = SafeNativeMethods.ecUtl_GetErrorString(errorCode);
                    return ErrorResult(err);
                }
            }
        }

        public static HandleResult<T> BuildHandleResult<T>(int errorCode,  T tData)
        {
            if (errorCode == 0)
            {
                return SucessResult<T>(tData);
            }
            else
            {
                string err = SafeNativeMethods.ecUtl_GetErrorString(errorCode);
                // Data is kept on failure so callers can still inspect the native return value,
                // such as a lookup result, next to the error message.
                return ErrorResult<T>(tData, err);
            }
        }
        public static HandleResult SucessResult()
        {
            HandleResult result = new HandleResult();
            result.IsSuccess = true;
            return result;
        }

        public static HandleResult ErrorResult( string errorMsg)
        {
            HandleResult result = new HandleResult();
            result.IsSuccess = false;
            result.Message = errorMsg;
            return result;
        }

        public static HandleResult<T> SucessResult<T>( T tData )
        {
            HandleResult<T> result = new HandleResult<T>();
            result.IsSuccess = true;
            result.Data = tData;
            return result;
        }

        /// <summary>
        /// Sets IsSuccess to true even though a message is supplied, so a non-null Message alone
        /// does not mean failure.
        /// </summary>
        public static HandleResult<T> SucessResult<T>(T tData, string errorMsg)
        {
            HandleResult<T> result = new HandleResult<T>();
            result.IsSuccess = true;
            result.Message = errorMsg;
            result.Data = tData;
            return result;
        }

        public static HandleResult<T> ErrorResult<T>( string errorMsg)
        {
            HandleResult<T> result = new HandleResult<T>();
            result.IsSuccess = false;
            result.Message = errorMsg;
            return result;
        }

        public static HandleResult<T> ErrorResult<T>(T tData,  string errorMsg)
        {
            HandleResult<T> result = new HandleResult<T>();
            result.IsSuccess = false;
            result.Message = errorMsg;
            result.Data = tData;
            return result;
        }
    }
}
