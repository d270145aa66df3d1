using System;

namespace cz.belletix.isor.Utils
{
    public static class Util
    {
        /// <summary>
        /// The end of an open validity.
        /// </summary>
        public static readonly DateTime MaxDate = new DateTime(2999, 12, 31);
    }
}
