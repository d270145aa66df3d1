using System;
namespace cz.belletix.isor.Covenants
{
    /// <summary>
    /// Struktura info - vyhodnoceni covenant set check
    /// </summary>
    [Serializable]
    public struct CovenantSetCheckInfo
    {
        /// <summary>
        /// id covenant set check
        /// </summary>
        public long IdCovenantSetCheck;
        /// <summary>
        /// id covenant set
        /// </summary>
        public long IdCovenantSet;
        /// <summary>
        /// id dat se kterymi se pocitalo
        /// </summary>
        public long IdData;
        /// <summary>
        /// plni
        /// </summary>
        public string Fulfils;
        /// <summary>
        /// plni ve frekvenci - covenanty jsou porovnany v jakych frekvencich dat
        /// </summary>
        public string FulfilsInFrequency;
        /// <summary>
        /// id kdo schvalil
        /// </summary>
        public long? IdApprover;
        /// <summary>
        /// datum schvaleni
        /// </summary>
        public DateTime? ApproveDate;
        /// <summary>
        /// kod stavu
        /// </summary>
        public string StateCode;
        /// <summary>
        /// nazev stavu
        /// </summary>
        public string StateName;
    }
    /// <summary>
    /// Struktura pro get operace pro odjec covenant set check
    /// </summary>
    public struct GetCovenantSetCheckResult
    {
        /// <summary>
        /// nasteveni
        /// </summary>
        public CovenantSetCheckInfo CovenantSetCheck;
        /// <summary>
        /// zda se to povedlo
        /// </summary>
        public bool Failed;
        /// <summary>
        /// text chyby
        /// </summary>
        public string ErrorText;
    }
    /// <summary>
    /// Struktura info - covenant set
    /// </summary>
    public struct CovenantSetInfo
    {
        /// <summary>
        /// id vnitrni
        /// </summary>
        public long IdCovenantSet;
        /// <summary>
        /// kod
        /// </summary>
        public string Code;
        /// <summary>
        /// nazev
        /// </summary>
        public string Name;
        /// <summary>
        /// kod stavu
        /// </summary>
        public string StateCode;
        /// <summary>
        /// nazev stavu
        /// </summary>
        public string StateName;
        /// <summary>
        /// id partnera
        /// </summary>
        public long IdPartner;
        /// <summary>
        /// EWS
        /// </summary>
        public string EWS;
        /// <summary>
        /// review
        /// </summary>
        public string Review;
        /// <summary>
        /// zacatek obchodniho roku
        /// </summary>
        public DateTime BusinessYearStart;
        /// <summary>
        /// id frekvence
        /// </summary>
        public long IdFrequency;
        /// <summary>
        /// ucetni interval
        /// </summary>
        public long AccountingInterval;
        /// <summary>
        /// ultimo
        /// </summary>
        public string Ultim;
        /// <summary>
        /// ucetni interval pro ultimo
        /// </summary>
        public long? UltimAccountingInterval;
        /// <summary>
        /// id segmentu
        /// </summary>
        public long? IdSegment;
        /// <summary>
        /// id sablony dat
        /// </summary>
        public long IdDataTemplate;
        /// <summary>
        /// id AM
        /// </summary>
        public long IdAM;
        /// <summary>
        /// platnost od
        /// </summary>
        public DateTime? ValidFrom;
        /// <summary>
        /// platnost do
        /// </summary>
        public DateTime? ValidTo;
    }
    /// <summary>
    /// Struktura pro get operace pro objekt covenant set
    /// </summary>
    public struct GetCovenantSetResult
    {
        /// <summary>
        /// nastaveni
        /// </summary>
        public CovenantSetInfo CovenantSet;
        /// <summary>
        /// zda se to povedlo
        /// </summary>
        public bool Failed;
        /// <summary>
        /// text chyby
        /// </summary>
        public string ErrorText;
    }
    /// <summary>
    /// Struktura info o vyhodnoceni covenantu v covenant setu - check
    /// </summary>
    public struct CovenantCheckInfo
    {
        /// <summary>
        /// id vyhodnoceni
        /// </summary>
        public long IdCovenantCheck;
        /// <summary>
        /// id vyhodnoceni covenant setu
        /// </summary>
        public long? IdCovenantSetCheck;
        /// <summary>
        /// id covenantu v covenant setu
        /// </summary>
        public long IdCovenantInSet;
        /// <summary>
        /// vyhodnocena hodnota
        /// </summary>
        public decimal? EvaluatedValue;
        /// <summary>
        /// vyhodnocena hodnota rozdil mezi vyhodnocenim
        /// </summary>
        public decimal? EvaluatedValueDiff;
        /// <summary>
        /// id operatoru ve vyhodnoceni
        /// </summary>
        public long? IdOperator;
        /// <summary>
        /// hranicni hodnota ve vyhodnoceni
        /// </summary>
        public decimal? BoundaryValue;
        /// <summary>
        /// plni
        /// </summary>
        public string Fulfils;
        /// <summary>
        /// plni ve frekvenci - v jake frekvenci se vykrelo z hlediska predchozi frekvence
        /// </summary>
        public string FulfilsInFrequency;
        /// <summary>
        /// zda se zapocitava - pokud done, tak plati pro vsechno vyssi
        /// </summary>
        public string IncludeInCalculation;
    }
    /// <summary>
    /// Struktura info - vrcholova struktura pro konvenanty
    /// </summary>
    public struct CovenantInfo
    {
        /// <summary>
        /// id vnitrni
        /// </summary>
        public long IdCovenant;
        /// <summary>
        /// kod
        /// </summary>
        public string Code;
        /// <summary>
        /// nazev
        /// </summary>
        public string Name;
        /// <summary>
        /// popis
        /// </summary>
        public string Description;
        /// <summary>
        ///  vypocetni vzorec
        /// </summary>
        public string Expression;
        /// <summary>
        /// standardni parametr
        /// </summary>
        public string IsStandard;
        /// <summary>
        /// id merne jednotky
        /// </summary>
        public long? IdUnit;
        /// <summary>
        /// platnost od
        /// </summary>
        public DateTime ValidFrom;
        /// <summary>
        /// platnost do
        /// </summary>
        public DateTime ValidTo;
    }
    /// <summary>
    /// Struktura pro get operace pro odjec covenant set
    /// </summary>
    public struct GetCovenantCheckResult
    {
        /// <summary>
        /// naseveni
        /// </summary>
        public CovenantCheckInfo CovenantCheck;
        /// <summary>
        /// zda se to povedlo
        /// </summary>
        public bool Failed;
        /// <summary>
        /// text chyby
        /// </summary>
        public string ErrorText;
    }
    /// <summary>
    /// Struktura info - convenant v covenant setu
    /// </summary>
    public struct CovenantInSetInfo
    {
        /// <summary>
        /// id vnitrni
        /// </summary>
        public long IdCovenantInSet;
        /// <summary>
        /// id covenant setu
        /// </summary>
        public long IdConvenantSet;
        /// <summary>
        /// id covenantu
        /// </summary>
        public long IdConvenant;

        /// <summary>
        /// id operatoru nad value
        /// </summary>
        public long? IdOperator;
        /// <summary>
        /// hranicni hodnota pro porovnani
        /// </summary>
        public decimal? BoundaryValue;
        /// <summary>
        /// id meny
        /// </summary>
        public long? IdCurrency;
        /// <summary>
        /// id merne jednotky
        /// </summary>
        public long? IdUnit;
        /// <summary>
        /// id meritka
        /// </summary>
        public long? IdScale;
        /// <summary>
        /// frekvence kontroly
        /// </summary>
        public long? IdCheckFrequency;
        /// <summary>
        /// datum od kdy se ma provadet
        /// </summary>
        public DateTime? CheckDate;
        /// <summary>
        /// nazev specifiky covenantu v covenant setu
        /// </summary>
        public string Name;
        /// <summary>
        /// popis
        /// </summary>
        public string Description;
        /// <summary>
        /// pozname
        /// </summary>
        public string Note;
        /// <summary>
        /// platnost od
        /// </summary>
        public DateTime ValidFrom;
        /// <summary>
        /// platnost do
        /// </summary>
        public DateTime ValidTo;
        /// <summary>
        /// prirznak, zda se zapocitava do celkoveho vyhdnoceni covenant setu
        /// </summary>
        public bool IncludeBool;
        /// <summary>
        /// intermni parameter - priznak, zda je evaluace pocitana pro overeni v ramci covenant setu i na pres nektere tabulky jeste nejsou ulozeny
        /// </summary>
        public bool IsInternalBool;
    }
    /// <summary>
    /// Struktura pro get operace pro odjec covenant
    /// </summary>
    public struct GetCovenantInSetResult
    {
        /// <summary>
        /// nasteveni
        /// </summary>
        public CovenantInSetInfo CovenantInSet;
        /// <summary>
        /// covenant info
        /// </summary>
        public CovenantInfo Covenant;
        /// <summary>
        /// zda se to povedlo
        /// </summary>
        public bool Failed;
        /// <summary>
        /// text chyby
        /// </summary>
        public string ErrorText;
    }
}
