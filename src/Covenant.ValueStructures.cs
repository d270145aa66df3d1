namespace cz.belletix.isor.Covenants
{
    /// <summary>
    /// Merna jednotka hodnoty polozky - pro datove polozky tabulek a dat
    /// </summary>
    public enum DataItemUnit
    {
        /// <summary>
        /// nezadano
        /// </summary>
        UNIT_NONE = 0,
        /// <summary>
        /// absolutni hodnota
        /// </summary>
        UNIT_ABSOLUTE = 1,
        /// <summary>
        /// v procentech
        /// </summary>
        UNIT_PERCENT = 2,
        /// <summary>
        /// v podilu
        /// </summary>
        UNIT_RATIO = 3
    }

    /// <summary>
    /// Mierka hodnoty polozky
    /// </summary>
    public enum DataItemScale
    {
        /// <summary>
        /// prosta hodnota
        /// </summary>
        SCALE_NONE = 0,
        /// <summary>
        /// jednotka
        /// </summary>
        SCALE_UNIT = 1,
        /// <summary>
        /// tisic
        /// </summary>
        SCALE_THOUSAND = 1000,
        /// <summary>
        /// million
        /// </summary>
        SCALE_MILLION = 1000000,
        /// <summary>
        /// miliarda
        /// </summary>
        SCALE_MILLIARD = 1000000000
    }
    /// <summary>
    /// Struktura pro hodnotu polozky v tabulkovemm kontextu
    /// </summary>
    public struct DataItemValueInfo
    {
        /// <summary>
        /// kod DataItemu
        /// </summary>
        public string Code;
        /// <summary>
        /// Hodnota
        /// </summary>
        public decimal ItemValue;
        /// <summary>
        /// Id Meny
        /// </summary>
        public long IdCurrency;
        /// <summary>
        /// Merna jednotka hodnoty
        /// </summary>
        public DataItemUnit Unit;
        /// <summary>
        /// Mierka hodnoty
        /// </summary>
        public DataItemScale Scale;
    }
}
