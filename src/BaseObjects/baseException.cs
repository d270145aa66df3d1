using System;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// An error of a stored object (obj), with its code (-1001 for a refused save).
    /// </summary>
    public class baseException : Exception
    {
        public baseException(string message, int code, baseObject obj) : base(message)
        {
        }
    }
}
