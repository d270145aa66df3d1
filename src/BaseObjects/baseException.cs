using System;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// An error of a stored object, with its code.
    /// </summary>
    public class baseException : Exception
    {
        public baseException(string message, int code, baseObject obj) : base(message)
        {
            Code = code;
            Object = obj;
        }

        public int Code { get; }
        public baseObject Object { get; }
    }
}
