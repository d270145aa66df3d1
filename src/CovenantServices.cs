using System;
using System.Data;
using cz.belletix.isor.BaseObjects;
using cz.belletix.db;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Covenants
{
	/// <summary>
	/// Static service facade over the covenant and reference-data objects. Most methods turn
	/// exceptions into a result with Failed and ErrorText instead of throwing. Methods that return
	/// a DataSet give back an empty DataSet with no tables when the query fails. Some calls sit
	/// outside any try and do propagate their exceptions.
	/// </summary>
	public class CovenantServices
	{
		#region Constants, Variables, Enums
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so the name stays
        /// correct if the class is renamed.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion Constants, Variables, Enums

		#region Methods
        #region GLOBAL private methods

        /// <summary>
        /// vrací řetězec, v kterém je popsán závažný Exception error z metody s parametry
        /// </summary>
        private static string GetLogMessage(string MethodName, Exception ex, params object[] OrderedMethodParams)
        {
            string res = String.Empty;
            // The inner try ensures that a failure while formatting a parameter still produces a
            // message that carries the original error.
            try
            {
                // method name
                res = ">> " + MethodName + "(";
                // method params
                foreach (object objParam in OrderedMethodParams)
                {
                    // Nullable fields are printed as "null" when empty. Null string fields are
                    // added as empty text, because string concatenation treats null as an empty
                    // string.
                    if (objParam is CovenantSetInfo)
                    {
                        res += "[CovenantSetInfo: ";
                        var covInfo = (CovenantSetInfo)objParam;
                        res = res + "IdCovenantSet:" + covInfo.IdCovenantSet.ToString();
                        res = res + ",Code:" + covInfo.Code;
                        res = res + ",Name:" + covInfo.Name;
                        res = res + ",StateCode:" + covInfo.StateCode;
                        res = res + ",IdPartner:" + covInfo.IdPartner.ToString();
                        res = res + ",EWS:" + covInfo.EWS;
                        res = res + ",Review:" + covInfo.Review;
                        res = res + ",BusinessYearStart:" + covInfo.BusinessYearStart.ToString();
                        res = res + ",IdFrequency:" + covInfo.IdFrequency.ToString();
                        res = res + ",AccountingInterval:" + covInfo.AccountingInterval.ToString();
                        res = res + ",Ultim:" + covInfo.Ultim;
                        res = res + ",UltimAccountingInterval:" + (covInfo.UltimAccountingInterval != null ? covInfo.UltimAccountingInterval.ToString() : "null");
                        res = res + ",IdSegment:" + (covInfo.IdSegment != null ? covInfo.IdSegment.Value.ToString() : "null");
                        res = res + ",IdDataTemplate:" + covInfo.IdDataTemplate.ToString();
                        res = res + ",IdAM:" + covInfo.IdAM.ToString();
						res = res + ",ValidFrom:" + (covInfo.ValidFrom != null ? covInfo.ValidFrom.ToString() : "null");
						res = res + ",ValidTo:" + (covInfo.ValidTo != null ? covInfo.ValidTo.ToString() : "null");
                        // Typed branches add no trailing comma, so the next parameter follows "]"
                        // directly.
                        res = res + "]";
                    }
                    else if (objParam is CovenantInSetInfo)
                    {
                        res += "[CovenantInSetInfo: ";
                        var covInfo = (CovenantInSetInfo)objParam;
                        res = res + "IdCovenantInSet:" + covInfo.IdCovenantInSet.ToString();
                        res = res + ",IdConvenantSet:" + covInfo.IdConvenantSet.ToString();
                        res = res + ",IdConvenant: " + covInfo.IdConvenant.ToString();
                        res = res + ",IdOperator: " + (covInfo.IdOperator != null ? covInfo.IdOperator.Value.ToString() : "null");
                        res = res + ",BoundaryValue: " + (covInfo.BoundaryValue != null ? covInfo.BoundaryValue.Value.ToString() : "null");
                        res = res + ",IdCurrency: " + (covInfo.IdCurrency != null ? covInfo.IdCurrency.Value.ToString() : "null");
                        res = res + ",IdUnit: " + (covInfo.IdUnit != null ? covInfo.IdUnit.Value.ToString() : "null");
                        res = res + ",IdScale: " + (covInfo.IdScale != null ? covInfo.IdScale.Value.ToString() : "null");
                        res = res + ",IdCheckFrequency: " + (covInfo.IdCheckFrequency != null ? covInfo.IdCheckFrequency.Value.ToString() : "null");
                        res = res + ",CheckDate: " + (covInfo.CheckDate != null ? covInfo.CheckDate.Value.ToString() : "null");
                        res = res + ",Name: " + covInfo.Name;
                        res = res + ",Description: " + covInfo.Description;
                        res = res + ",Note: " + covInfo.Note;
						res = res + ",ValidFrom: " + covInfo.ValidFrom.ToString();
						res = res + ",ValidTo: " + covInfo.ValidTo.ToString();
                        res = res + ",IncludeBool: " + covInfo.IncludeBool.ToString();
                        res = res + ",IsInternalBool: " + covInfo.IsInternalBool.ToString();
                        res = res + "]";
                    }
                    else if (objParam is CovenantSetCheckInfo)
                    {
                        res += "[CovenantSetCheckInfo: ";
                        var covInfo = (CovenantSetCheckInfo)objParam;
                        res = res + "IdCovenantSetCheck: " + covInfo.IdCovenantSetCheck.ToString();
                        res = res + ",IdCovenantSet: " + covInfo.IdCovenantSet.ToString();
                        res = res + ",IdData: " + covInfo.IdData;
                        res = res + ",Fulfils: " + covInfo.Fulfils;
                        res = res + ",FulfilsInFrequency: " + covInfo.FulfilsInFrequency;
                        res = res + ",IdApprover: " + (covInfo.IdApprover != null ? covInfo.IdApprover.Value.ToString() : "null");
                        res = res + ",ApproveDate: " + (covInfo.ApproveDate != null ? covInfo.ApproveDate.Value.ToString() : "null");
                        res = res + ",StateCode: " + covInfo.StateCode;
                        res = res + "]";
                    }
                    else if (objParam is CovenantCheckInfo)
                    {
                        res += "[CovenantCheckInfo: ";
                        var covInfo = (CovenantCheckInfo)objParam;
                        res = res + "IdCovenantCheck:" + covInfo.IdCovenantCheck.ToString();
                        res = res + ",IdCovenantSetCheck:" + covInfo.IdCovenantSetCheck.ToString();
                        res = res + ",IdCovenantInSet:" + covInfo.IdCovenantInSet.ToString();
                        res = res + ",EvaluatedValue:" + (covInfo.EvaluatedValue != null ? covInfo.EvaluatedValue.Value.ToString() : "null");
                        res = res + ",EvaluatedValueDiff:" + (covInfo.EvaluatedValueDiff != null ? covInfo.EvaluatedValueDiff.Value.ToString() : "null");
                        res = res + ",IdOperator:" + (covInfo.IdOperator != null ? covInfo.IdOperator.Value.ToString() : "null");
                        res = res + ",BoundaryValue:" + (covInfo.BoundaryValue != null ? covInfo.BoundaryValue.Value.ToString() : "null");
                        res = res + ",Fulfils: " + covInfo.Fulfils;
                        res = res + ",FulfilsInFrequency: " + covInfo.FulfilsInFrequency;
                        res = res + ",IncludeInCalculation:" + covInfo.IncludeInCalculation.ToString();
                        res = res + "]";
                    }
                    else if (objParam is DataItemValueInfo[])
                    {
                        res += "[DataItemValueInfo: ";
                        DataItemValueInfo[] arInfo = (DataItemValueInfo[])objParam;
                        for (int i = 0; i < arInfo.Length; i++)
                        {
                            res = res + "{" + i.ToString() + " >> ";
                            res = res + "Code:" + arInfo[i].Code;
                            res = res + ",ItemValue:" + arInfo[i].ItemValue.ToString();
                            res = res + ",IdCurrency:" + arInfo[i].IdCurrency.ToString();
                            res = res + ",Unit:" + arInfo[i].Unit.ToString();
                            res = res + ",Scale:" + arInfo[i].Scale.ToString();
                            res = res + "}, ";
                        }
                        res = res + "]";
                    }
                    else
                        res = res + objParam.ToString() + ",";
                }
                // close method-params bracket
                res = res + ") - Error: " + ex.Message;
            }
            catch (Exception ex2)
            {
                // Fallback text: this keeps the method name and the original error, but drops all
                // parameters.
                res = "GetLogMessage(" + MethodName + ") - Error: " + ex2.Message + "(original Error: " + ex.Message + ")";
            }
            return res;
        }

        #endregion GLOBAL private methods

        #region Covenant Sets and Checks

		/// <summary>
		/// Vrací všechny soubory výkazů pro partnera
		/// </summary>
		/// <param name="DB"></param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idPartners">ID partnera.</param>
		/// <returns>Adresář záznamů sad výkazů.</returns>
        public static System.Data.DataSet GetCovenantSets(DBLib DB, string CodeLanguage, string idPartners, bool includeInvalid, bool includeCanceled)
		{
			log.Debug("GetCovenantSets");
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                // The callee takes partner IDs before the language code, the reverse of this
                // method's parameters.
                ds.Tables.Add(CovenantSet.GetCovenantSets(DB, idPartners, CodeLanguage, includeInvalid, includeCanceled));
            }
            catch (Exception exception)
            {
				// Failures are logged at Debug level only, so with Debug disabled they leave no
				// trace. The caller can tell a failure only from Tables.Count being zero.
				log.Debug(GetLogMessage("GetCovenantSets", exception, CodeLanguage, idPartners, includeInvalid, includeCanceled));
            }
            return ds;
        }

		/// <summary>
		/// Vrací všechny soubory výkazů pro partnera k zadanému datu
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="CodeLanguage"></param>
		/// <param name="idPartner">ID partnera.</param>
		/// <param name="date">Datum</param>
		/// <returns>Adresář záznamů sad výkazů.</returns>
        public static System.Data.DataSet GetCovenantSetsForDate(DBLib DB, string CodeLanguage, long idPartner, DateTime date)
		{
			log.Debug("GetCovenantSetsForDate");
			System.Data.DataSet ds = new System.Data.DataSet();
			try
			{
				// The callee takes the partner ID before the language code.
				ds.Tables.Add(CovenantSet.GetCovenantSetsForDate(DB, idPartner, CodeLanguage, date));
			}
			catch (Exception exception)
			{
				log.Debug(GetLogMessage("GetCovenantSetsForDate", exception, CodeLanguage, idPartner, date));
			}
			return ds;
		}

		/// <summary>
		/// Vrací konkrétní soubor výkazu
		/// </summary>
		/// <param name="DB">Databáze</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <returns>Informace o šabloně výkazu</returns>
        public static GetCovenantSetResult GetCovenantSet(DBLib DB, string CodeLanguage, long idCovenantSet)
		{
			log.Debug("GetCovenantSet");

            GetCovenantSetResult res = new GetCovenantSetResult();
            // The object is built outside the try, so a constructor failure reaches the caller as
            // an exception rather than as Failed.
            CovenantSet cs = new CovenantSet(DB, CodeLanguage);
            try
			{
                if (cs.BoolCheck((cs.Load(idCovenantSet))))
                {
                    res.Failed = false;
                    res.CovenantSet = new CovenantSetInfo();
                    res.CovenantSet.IdCovenantSet = idCovenantSet;
					res.CovenantSet.AccountingInterval = cs.AccountingInterval;
					res.CovenantSet.BusinessYearStart = cs.BusinessYearStart;
					res.CovenantSet.Code = cs.Code;
					res.CovenantSet.EWS = cs.EWS;
					res.CovenantSet.IdAM = cs.IdAM;
					res.CovenantSet.IdFrequency = cs.IdFrequency;
					res.CovenantSet.IdPartner = cs.IdPartner;
					res.CovenantSet.IdSegment = cs.IdSegment;
					res.CovenantSet.IdDataTemplate = cs.IdDataTemplate;
					res.CovenantSet.Name = cs.Name;
					res.CovenantSet.Review = cs.Review;
					res.CovenantSet.StateCode = cs.StateCode;
					// StateName is read here, but SaveCovenantSet never writes it.
					res.CovenantSet.StateName = cs.StateName;
					res.CovenantSet.Ultim = cs.Ultim;
					res.CovenantSet.UltimAccountingInterval = cs.UltimAccountingInterval;
					res.CovenantSet.ValidFrom = cs.ValidFrom;
					res.CovenantSet.ValidTo = cs.ValidTo;
                    return res;
                }
                // When BoolCheck returns false, this generic error becomes the ErrorText of the
                // result.
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
				res.Failed = true;
                res.ErrorText = Exc.Message;
                log.Debug(string.Format("GetCovenantSet({0} ERROR: {1}", idCovenantSet, Exc.ToString()));
				return res;
            }
		}

		/// <summary>
		/// Uloží data sady a upraví existující checky, pokud se liší (porovnává se ID segmentu a ID šablony).
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="covenantSetInfo">Data sady.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveCovenantSet(DBLib DB, string CodeLanguage, CovenantSetInfo covenantSetInfo, long idUser, long idPlace)
		{
			log.Debug("SaveCovenantSet");

			var res = new SaveResult();
			try
			{
				CovenantSet cs = new CovenantSet(DB, CodeLanguage);
				cs.IdPlace = idPlace;
				long idExistingCovenantSet = CovenantSet.GetIdCovenantSetByCode(DB, covenantSetInfo.Code);
				// A code may belong to only one covenant set. The save is refused with error -1001
				// when the code is already held by a different ID. For example, if code "A" is
				// stored on set 7, saving set 7 with code "A" passes, but saving set 9 or a new
				// set (ID 0) with code "A" fails.
				if (idExistingCovenantSet > 0 && idExistingCovenantSet != covenantSetInfo.IdCovenantSet)
					throw new baseException("Sada ukazatelů s tímto kódem již existuje.", -1001, cs);
				// Only an ID above zero is treated as an existing set and loaded first; otherwise
				// a new set is created from the unloaded object.
				if (covenantSetInfo.IdCovenantSet > 0)
					cs.BoolCheck(cs.Load(covenantSetInfo.IdCovenantSet));
				// The two change flags compare the stored values with the incoming ones. They must
				// stay between the load above and the assignments below: once the fields are
				// overwritten, both flags would always be false and the clean-up step would never
				// run.
				bool changedSegment = cs.IdSegment != null && cs.IdSegment != covenantSetInfo.IdSegment;
				// A stored template ID of zero or less never counts as changed.
				bool changedTemplate = cs.IdDataTemplate > 0 && cs.IdDataTemplate != covenantSetInfo.IdDataTemplate;
				cs.AccountingInterval = covenantSetInfo.AccountingInterval;
				cs.BusinessYearStart = covenantSetInfo.BusinessYearStart;
				cs.Code = covenantSetInfo.Code;
				cs.EWS = covenantSetInfo.EWS;
				cs.IdAM = covenantSetInfo.IdAM;
				cs.IdFrequency = covenantSetInfo.IdFrequency;
				cs.IdPartner = covenantSetInfo.IdPartner;
				cs.IdSegment = covenantSetInfo.IdSegment;
				cs.IdDataTemplate = covenantSetInfo.IdDataTemplate;
				cs.Name = covenantSetInfo.Name;
				cs.Review = covenantSetInfo.Review;
				cs.StateCode = covenantSetInfo.StateCode;
				cs.Ultim = covenantSetInfo.Ultim;
				cs.UltimAccountingInterval = covenantSetInfo.UltimAccountingInterval;
				cs.ValidFrom = covenantSetInfo.ValidFrom;
				cs.ValidTo = covenantSetInfo.ValidTo;

				// There is no transaction here. The set is saved before the covenant clean-up
				// below runs, so if the clean-up throws, the saved set stays in place while the
				// result reports Failed with Int64.MinValue.
				res.IdSavedObject = cs.MinusCheck(cs.Save(idUser));

				// Pokud došlo ke změně segmentu nebo šablony výkazu, je potřeba uzavřít zkontrolovatelnosti ukazatelů
				// u ukazatelů, které nemají stejný segment jako nová sada
				if (changedTemplate || changedSegment)
				{
					// All covenants currently in the set, loaded after the save so that they
					// reflect the new segment and template.
					System.Data.DataTable dtExistingInSets = cs.GetCovenantInSets(0);
					var coveInSegment = new System.Collections.ArrayList();
					// With no segment on the new set, the allowed list stays empty, so every
					// covenant of the set has its validity ended in the loop below.
					if (cs.IdSegment != null)
					{
						// The allowed covenants are those matching both the new segment and the
						// new template.
						System.Data.DataTable dtDiff = Covenant.GetCovenantsForSegmentAndTemplate(DB, cs.IdSegment.Value, cs.IdDataTemplate);
						foreach (System.Data.DataRow row in dtDiff.Rows)
						{
							// ArrayList.Contains compares boxed values with Equals, and a boxed
							// Int32 never equals a boxed Int64. Both this line and the lookup
							// below therefore convert to Int64 so that equal IDs match.
							coveInSegment.Add(Convert.ToInt64(row["IdCovenant"]));
						}
					}
					foreach (System.Data.DataRow row in dtExistingInSets.Rows)
					{
						// Pokud je ukazatel v segmentu, ve kterém není, uzavře se platnost tohoto ukazatele
						// (nelze smazat fyzicky - pokud už byl uložen v nějaké sadě v minulosti. Od doby uložení
						// sady byl zařazen do jiného segmentu, muselo by u sady nastat uzavření platnosti ukazatelů, atd.
						// Proto uzavírám platnost v jedné instanci a dál už tím neřeším, bude případně komplikované)
						if (!coveInSegment.Contains(Convert.ToInt64(row["IdCovenant"])))
						{
							// Each covenant that no longer fits is ended through its own
							// CovenantInSet record, one at a time.
							CovenantInSet ciset = new CovenantInSet(DB, CodeLanguage, Convert.ToInt64(row["IdCovenantInSet"]));
							ciset.EndCovenantInSet(idUser);
						}
					}
				}

				res.Failed = false;
				return res;
			}
			catch (Exception ex)
			{
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
				res.ErrorText = ex.Message;
				log.Debug(GetLogMessage("SaveCovenantSet", ex, CodeLanguage, covenantSetInfo, idUser, idPlace));
				return res;
			}
		}

		/// <summary>
		/// Finalizuje sadu výkazů se zadaným ID
		/// </summary>
		/// <param name="DB">Databáze</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <param name="ValidFrom">Datum platnosti od</param>
		/// <param name="ValidTo">Datum platnosti do</param>
		/// <param name="idUser">ID uživatele</param>
		/// <param name="idPlace">ID místa</param>
		/// <returns>Informace o operaci a jejím stavu</returns>
        public static SaveResult FinishCovenantSet(DBLib DB, string CodeLanguage, long idCovenantSet, DateTime ValidFrom, DateTime ValidTo, long idUser, long idPlace)
		{
			log.Debug("FinishCovenantSet");
			var res = new SaveResult();
			try
			{
                // The given validity window replaces the stored one before Finish runs, so Finish
                // works with the new dates.
                CovenantSet cs = new CovenantSet(DB, CodeLanguage, idCovenantSet);
                cs.IdPlace = idPlace;
                cs.ValidFrom = ValidFrom;
                cs.ValidTo = ValidTo;
                res.IdSavedObject = cs.MinusCheck(cs.Finish(idUser));
                res.Failed = false;
				return res;
			}
			catch (Exception ex)
			{
				res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = ex.Message;
				log.Debug(GetLogMessage("FinishCovenantSet", ex, CodeLanguage, idCovenantSet, ValidFrom, ValidTo, idUser, idPlace));
				return res;
            }
		}

		/// <summary>
		/// Klonuje sadu výkazů se zadaným ID
		/// </summary>
		/// <param name="DB">Databáze</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <param name="idPartnerSuccessor"> Nový majitel sady</param>
		/// <param name="idUser">ID uživatele</param>
		/// <param name="idPlace">ID místa</param>
		/// <returns>Informace o operaci a jejím stavu</returns>
        public static SaveResult CloneCovenantSet(DBLib DB, string CodeLanguage, long idCovenantSet, long idPartnerSuccessor, long idUser, long idPlace)
		{
			log.Debug("CloneCovenantSet " + idPartnerSuccessor);
            var res = new SaveResult();
            try
            {
				// The clone is attributed to idPartnerSuccessor. The ID of the new object, passed
				// through MinusCheck, is returned.
				CovenantSet cs = new CovenantSet(DB, CodeLanguage, idCovenantSet);
				cs.IdPlace = idPlace;
				res.IdSavedObject = cs.MinusCheck(cs.Clone(idUser, idPartnerSuccessor));				
				res.Failed = false;
				return res;
			}
            catch (Exception ex)
            {
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
                res.ErrorText = ex.Message;
				log.Debug(GetLogMessage("CloneCovenantSet", ex, CodeLanguage, idCovenantSet, idUser, idPlace));
				return res;
            }
		}

		/// <summary>
		/// Vrací všechny soubory výkazů pro partnera, které koliduji v obdobím valid OD-DO
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="CodeLanguage">Kód jazyka</param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <param name="validFrom">Valid od</param>
		/// <param name="validTo">Valid do</param>
		/// <returns>Adresář záznamů sad výkazů.</returns>
        public static string GetColidingSets(DBLib DB, string CodeLanguage, long idCovenantSet, DateTime validFrom, DateTime validTo)
		{
			// There is no try here, so a query failure reaches the caller as an exception. The
			// window is only set on the object for the query and is not saved.
			log.Debug("GetColidingSets");
            CovenantSet cs = new CovenantSet(DB, CodeLanguage, idCovenantSet);
            cs.ValidFrom = validFrom;
            cs.ValidTo = validTo;
            DataTable dtSets = cs.GetCovenantSetsInDates();
            // An empty string means no collision. Otherwise each set adds "\r\n<Name> (<from> -
            // <to>)", so a non-empty result starts with a line break.
            string result = String.Empty;
            if (dtSets.Rows.Count > 0)
            {
                foreach (DataRow set in dtSets.Rows)
                {
                    // Convert.ToDateTime throws InvalidCastException on DBNull, so every returned
                    // row needs both dates. ToShortDateString follows the current culture.
                    result += "\r\n" + set["Name"].ToString() + " (" + Convert.ToDateTime(set["ValidFrom"]).ToShortDateString()
                        + " - " + Convert.ToDateTime(set["ValidTo"]).ToShortDateString() + ")";
                }
            }
            return result;
        }

		/// <summary>
		/// Přidá ukazatel do sady
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <param name="idCovenant">ID ukazatele.</param>
		/// <param name="isInternal">Interní ukazatel?</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
		public static SaveResult AddCovenantToSet(DBLib DB, long idCovenantSet, long idCovenant, bool isInternal, long idUser, long idPlace)
		{
			log.Debug("AddCovenantToSet");

			var res = new SaveResult();
			try
			{
				// The covenant must load before anything is created. Its Name, Description and
				// IdUnit seed the new record in the set.
				Covenant cov = new Covenant(DB, "CZ");
				cov.BoolCheck(cov.Load(idCovenant));
				CovenantInSet cs = new CovenantInSet(DB, "CZ");
				cs.IdPlace = idPlace;
				cs.IdCovenant = idCovenant;
				cs.IdCovenantSet = idCovenantSet;
				// Limit fields (boundary, operator, currency, scale, check frequency and date)
				// start empty, to be filled later through SaveCovenantInSet.
				cs.BoundaryValue = null;
				cs.Description = cov.Description;
				cs.CheckDate = null;
				cs.IdCurrency = null;
				cs.IdCheckFrequency = null;
				cs.IdOperator = null;
				cs.IdScale = null;
				cs.IdUnit = cov.IdUnit;
				cs.Name = cov.Name;
				cs.Note = String.Empty;
				// Valid from the current local time up to Util.MaxDate, and included by default.
				cs.ValidFrom = DateTime.Now;
				cs.ValidTo = Util.MaxDate;
				cs.IncludeBool = true;
				cs.IsInternalBool = isInternal;

				res.IdSavedObject = cs.MinusCheck(cs.Save(idUser));
				res.Failed = false;
				return res;
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
				res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("AddCovenantToSet", Exc, idCovenantSet, idCovenant, isInternal, idUser, idPlace));
				return res;
			}
		}

		/// <summary>
		/// Odebere ukazatel ze sady (ukončí jeho platnost)
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <param name="idCovenant">ID ukazatele.</param>
		/// <param name="isInternal">Interní ukazatel?</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
		public static SaveResult RemoveCovenantFromSet(DBLib DB, long idCovenantSet, long idCovenant, bool isInternal, long idUser, long idPlace)
		{
			log.Debug("RemoveCovenantFromSet");

			var res = new SaveResult();
			try
			{
				CovenantInSet cs = new CovenantInSet(DB, "CZ");
				// The record is found by set, covenant and internal flag together, so isInternal
				// must match the record to be ended.
				cs.BoolCheck(cs.LoadByIds(idCovenantSet, idCovenant, isInternal));
				cs.IdPlace = idPlace;
				res.IdSavedObject = cs.MinusCheck(cs.EndCovenantInSet(idUser));
				res.Failed = false;
				return res;
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
				res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("RemoveCovenantFromSet", Exc, idCovenantSet, idCovenant, isInternal, idUser, idPlace));
				return res;
			}
		}

		/// <summary>
		/// Vrací informace o jednotkách přiřazených k sadě
		/// </summary>
		/// <param name="DB">Databáze</param>
		/// <param name="CodeLanguage">Kód jazyka.</param>
		/// <param name="idCovenantSet">ID sady výkazů</param>
		/// <param name="covenantType">Typ jednotky výkazu</param>
		/// <returns>Adresář s informacemi o jednotkách sady výkazů</returns>
        public static System.Data.DataSet GetCovenantInSets(DBLib DB, string CodeLanguage, long idCovenantSet, int covenantType)
		{
			log.Debug("GetCovenantInSets");
            // The set is loaded before the try: a missing set throws to the caller, while a
            // failing query gives an empty DataSet.
            CovenantSet cs = new CovenantSet(DB, CodeLanguage);
            cs.BoolCheck(cs.Load(idCovenantSet));
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(cs.GetCovenantInSets(covenantType));
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetCovenantInSets", exception, CodeLanguage, idCovenantSet, covenantType));
            }
            return ds;
		}

		/// <summary>
		/// Vrací informace o jednotkách přiřazených k sadě s maskou ukazatele
		/// </summary>
		/// <param name="DB">Databáze</param>
		/// <param name="CodeLanguage">Kód jazyka.</param>
		/// <param name="idCovenantSet">ID sady výkazů</param>
		/// <param name="covenantType">Typ jednotky výkazu</param>
		/// <param name="expressionMask">Maska ukazatele</param>
		/// <returns>Adresář s informacemi o jednotkách sady výkazů</returns>
		public static System.Data.DataSet GetCovenantInSetsWithMask(DBLib DB, string CodeLanguage, long idCovenantSet, int covenantType, string expressionMask)
		{
			log.Debug("GetCovenantInSets");
			// As in GetCovenantInSets: the load failure throws, and the query failure is logged
			// and gives an empty DataSet.
			CovenantSet cs = new CovenantSet(DB, CodeLanguage);
			cs.BoolCheck(cs.Load(idCovenantSet));
			System.Data.DataSet ds = new System.Data.DataSet();
			try
			{
				ds.Tables.Add(cs.GetCovenantInSetsWithMask(covenantType, expressionMask));
			}
			catch (Exception exception)
			{
				log.Debug(GetLogMessage("GetCovenantInSetsWithMask", exception, CodeLanguage, idCovenantSet, covenantType, expressionMask));
			}
			return ds;
		}

		/// <summary>
		/// Vrací všechny ukazatele pro segment.
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idSegment">ID segmetnu</param>
		/// <returns>Adresář ukazatelů</returns>
        public static System.Data.DataSet GetCovenantsForSegment(DBLib DB, long idSegment)
		{
			log.Debug("GetCovenantsForSegment");
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(Covenant.GetCovenantsForSegment(DB, idSegment));
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetCovenantsForSegment", exception, idSegment));
            }
            return ds;
		}

		/// <summary>
		/// Vrací všechny ukazatele pro segment a účetní šablonu.
		/// </summary>
		/// <param name="DB">Databáze</param>
		/// <param name="idSegment">ID segmetnu.</param>
		/// <param name="idTemplate">ID účetní šablony.</param>
		/// <returns>Adresář ukazatelů</returns>
		public static System.Data.DataSet GetCovenantsForSegmentAndTemplate(DBLib DB, long idSegment, long idTemplate)
		{
			log.Debug("GetCovenantsForSegmentAndAcc");
			System.Data.DataSet ds = new System.Data.DataSet();
			try
			{
				ds.Tables.Add(Covenant.GetCovenantsForSegmentAndTemplate(DB, idSegment, idTemplate));
			}
			catch (Exception exception)
			{
				log.Debug(GetLogMessage("GetCovenantsForSegmentAndAcc", exception, idSegment, idTemplate));
			}
			return ds;
		}

		/// <summary>
		/// Vrací záznamy kontrol výkazu
		/// </summary>
		/// <param name="DB">Databáze</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSet">ID sady výkazů</param>
		/// <returns>Adresář kontrol výkazů</returns>
        public static System.Data.DataSet GetCovenantSetChecks(DBLib DB, string CodeLanguage, long idCovenantSet)
		{
			log.Debug("GetCovenantSetChecks");
            // The set load is outside the try and throws to the caller on failure.
            CovenantSet cs = new CovenantSet(DB, CodeLanguage);
            cs.BoolCheck(cs.Load(idCovenantSet));
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(cs.GetCovenantSetChecks());
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetCovenantSetChecks", exception, CodeLanguage, idCovenantSet));
            }
            return ds;
		}

		/// <summary>
		/// Vrací informace o jednotce přiřazené k sadě
		/// </summary>
		/// <param name="DB">Databáze</param>
		/// <param name="CodeLanguage">Kód jazyka.</param>
		/// <param name="idCovenantInSet">ID jednotky</param>
		/// <returns>Adresář s informacemi o jednotkách sady výkazů</returns>
		public static GetCovenantInSetResult GetCovenantInSet(DBLib DB, string CodeLanguage, long idCovenantInSet)
		{
			log.Debug("GetCovenantInSet");
			GetCovenantInSetResult res = new GetCovenantInSetResult();
			CovenantInSet cs = new CovenantInSet(DB, CodeLanguage);
			try
			{
				// The underlying covenant is loaded as well. If that second load fails, the result
				// is Failed even though CovenantInSet has already been filled, so callers must
				// check Failed first.
				if (cs.BoolCheck((cs.Load(idCovenantInSet))))
				{
					res.Failed = false;
					res.CovenantInSet = new CovenantInSetInfo();
					res.CovenantInSet.IdCovenantInSet = idCovenantInSet;
					res.CovenantInSet.BoundaryValue = cs.BoundaryValue;
					res.CovenantInSet.Description = cs.Description;
					res.CovenantInSet.CheckDate = cs.CheckDate;
					// The info class spells these members IdConvenant and IdConvenantSet; the
					// mapping here must be kept in step.
					res.CovenantInSet.IdConvenant = cs.IdCovenant;
					res.CovenantInSet.IdConvenantSet = cs.IdCovenantSet;
					res.CovenantInSet.IdCurrency = cs.IdCurrency;
					res.CovenantInSet.IdCheckFrequency = cs.IdCheckFrequency;
					res.CovenantInSet.IdOperator = cs.IdOperator;
					res.CovenantInSet.IdScale = cs.IdScale;
					res.CovenantInSet.IdUnit = cs.IdUnit;
					res.CovenantInSet.Name = cs.Name;
					res.CovenantInSet.Note = cs.Note;
					res.CovenantInSet.ValidFrom = cs.ValidFrom;
					res.CovenantInSet.ValidTo = cs.ValidTo;
					res.CovenantInSet.IncludeBool = cs.IncludeBool;
                    res.CovenantInSet.IsInternalBool = cs.IsInternalBool;

                    Covenant cov = new Covenant(DB, CodeLanguage);
                    cov.BoolCheck(cov.Load(cs.IdCovenant));
                    res.Covenant = new CovenantInfo();
                    res.Covenant.Code = cov.Code;
                    res.Covenant.Description = cov.Description;
                    res.Covenant.Expression = cov.Expression;
                    res.Covenant.IdCovenant = cov.ID;
                    res.Covenant.IdUnit = cov.IdUnit;
                    res.Covenant.IsStandard = cov.IsStandard;
                    res.Covenant.Name = cov.Name;
					res.Covenant.ValidFrom = cov.ValidFrom;
					res.Covenant.ValidTo = cov.ValidTo;

					return res;
				}
				throw new Exception("Objekt se nepodařilo načíst");
			}
			catch (Exception exception)
			{
				res.Failed = true;
				res.ErrorText = exception.Message;
				log.Debug(GetLogMessage("GetCovenantInSet", exception, CodeLanguage, idCovenantInSet));
				return res;
			}
        }

		/// <summary>
		/// Uloží záznam ukazatele v sadě (přidání nebo update)
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="covenantInSetInfo">Data jednotky sady.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
		public static SaveResult SaveCovenantInSet(DBLib DB, CovenantInSetInfo covenantInSetInfo, long idUser, long idPlace)
		{
			log.Debug("SaveCovenantInSet");

            var res = new SaveResult();
            try
			{
				CovenantInSet cs = new CovenantInSet(DB, "CZ");
				cs.IdPlace = idPlace;
				// ID above zero updates the record; otherwise a new record is created. Unlike
				// covenant sets, no uniqueness check comes first.
				if (covenantInSetInfo.IdCovenantInSet > 0)
					cs.BoolCheck(cs.Load(covenantInSetInfo.IdCovenantInSet));
				// Only the fields below are copied. IsInternalBool is not among them, so this
				// method never changes that flag.
				cs.BoundaryValue = covenantInSetInfo.BoundaryValue;
				cs.Description = covenantInSetInfo.Description;
				cs.CheckDate = covenantInSetInfo.CheckDate;
				cs.IdCovenant = covenantInSetInfo.IdConvenant;
				cs.IdCovenantSet = covenantInSetInfo.IdConvenantSet;
				cs.IdCurrency = covenantInSetInfo.IdCurrency;
				cs.IdCheckFrequency = covenantInSetInfo.IdCheckFrequency;
				cs.IdOperator = covenantInSetInfo.IdOperator;
				cs.IdScale = covenantInSetInfo.IdScale;
				cs.IdUnit = covenantInSetInfo.IdUnit;
				cs.Name = covenantInSetInfo.Name;
				cs.Note = covenantInSetInfo.Note;
				cs.ValidFrom = covenantInSetInfo.ValidFrom;
				cs.ValidTo = covenantInSetInfo.ValidTo;
				cs.IncludeBool = covenantInSetInfo.IncludeBool;

				res.IdSavedObject = cs.MinusCheck(cs.Save(idUser));
				res.Failed = false;
				return res;
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
				res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("SaveCovenantInSet", Exc, covenantInSetInfo, idUser, idPlace));
				return res;
			}
        }


		/// <summary>
		/// Vrací informace o ukazateli pro výkaz
		/// </summary>
		/// <param name="DB">Databáze</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSetCheck">ID kontroly výkazu</param>
		/// <returns>Info o ukazateli</returns>
        public static GetCovenantSetCheckResult GetCovenantSetCheck(DBLib DB, string CodeLanguage, long idCovenantSetCheck)
		{
            log.Debug("GetCovenantSetCheck");

			GetCovenantSetCheckResult res = new GetCovenantSetCheckResult();
            CovenantSetCheck cs = new CovenantSetCheck(DB, CodeLanguage);
            try
            {
                if (cs.BoolCheck((cs.Load(idCovenantSetCheck))))
                {
                    res.Failed = false;
                    res.CovenantSetCheck = new CovenantSetCheckInfo();
                    res.CovenantSetCheck.IdCovenantSetCheck = idCovenantSetCheck;
					res.CovenantSetCheck.ApproveDate = cs.ApproveDate;
					res.CovenantSetCheck.Fulfils = cs.Fulfils;
					res.CovenantSetCheck.FulfilsInFrequency = cs.FulfilsInFrequency;
					res.CovenantSetCheck.IdApprover = cs.IdApprover;
					res.CovenantSetCheck.IdCovenantSet = cs.IdCovenantSet;
					res.CovenantSetCheck.IdData = cs.IdData;
					res.CovenantSetCheck.StateCode = cs.StateCode;
					res.CovenantSetCheck.StateName = cs.StateName;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("GetCovenantSetCheck", Exc, CodeLanguage, idCovenantSetCheck));
                return res;
            }
		}

		/// <summary>
		/// Vrací záznamy o ukazatelích výkazu
		/// </summary>
		/// <param name="DB">Databáze</param>
		/// <param name="CodeLanguage">Kód jazyka</param>
		/// <param name="idCovenantSetCheck">ID kontroly výkazu</param>
		/// <param name="covenantType">Typ ukazatele</param>
		/// <returns>Adresář ukazatelů</returns>
        public static System.Data.DataSet GetCovenantChecks(DBLib DB, string CodeLanguage, long idCovenantSetCheck, int covenantType)
		{
			log.Debug("GetCovenantChecks");
            // The check load is outside the try and throws to the caller on failure.
            CovenantSetCheck cs = new CovenantSetCheck(DB, CodeLanguage);
            cs.BoolCheck(cs.Load(idCovenantSetCheck));
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(cs.GetCovenantChecks(covenantType));
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetCovenantChecks", exception, CodeLanguage, idCovenantSetCheck, covenantType));
            }
            return ds;
		}

		/// <summary>
		/// Vrací informace o jednom záznamu ukalzatele v rámci kontroly výkazu
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantCheck">ID kontroly ukazatele.</param>
		/// <returns>Informace o kontrole ukazatele</returns>
        public static GetCovenantCheckResult GetCovenantCheck(DBLib DB, string CodeLanguage, long idCovenantCheck)
		{
			log.Debug("GetCovenantCheck");

			GetCovenantCheckResult res = new GetCovenantCheckResult();
			CovenantCheck cs = new CovenantCheck(DB, CodeLanguage);
			try
			{
				if (cs.BoolCheck((cs.Load(idCovenantCheck))))
				{
					res.Failed = false;
					res.CovenantCheck = new CovenantCheckInfo();
					res.CovenantCheck.IdCovenantCheck = idCovenantCheck;
					res.CovenantCheck.BoundaryValue = cs.BoundaryValue;
					res.CovenantCheck.EvaluatedValue = cs.EvaluatedValue;
					res.CovenantCheck.EvaluatedValueDiff = cs.EvaluatedValueDiff;
					res.CovenantCheck.Fulfils = cs.Fulfils;
					res.CovenantCheck.FulfilsInFrequency = cs.FulfilsInFrequency;
					res.CovenantCheck.IdCovenantInSet = cs.IdCovenantInSet;
					res.CovenantCheck.IdCovenantSetCheck = cs.IdCovenantSetCheck;
					res.CovenantCheck.IdOperator = cs.IdOperator;
					res.CovenantCheck.IncludeInCalculation = cs.IncludeInCalculation;
					return res;
				}
				throw new Exception("Objekt se nepodařilo načíst");
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("GetCovenantCheck", Exc, CodeLanguage, idCovenantCheck));
				return res;
			}
        }

		/// <summary>
		/// Uloží kontrolu výkazu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="CodeLanguage">Kód jazyka</param>
		/// <param name="covenantSetCheckInfo">Data kontroly.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveCovenantSetCheck(DBLib DB, string CodeLanguage, CovenantSetCheckInfo covenantSetCheckInfo, long idUser, long idPlace)
		{
			log.Debug("SaveCovenantSetCheck");

            var res = new SaveResult();
            try
            {
				CovenantSetCheck cs = new CovenantSetCheck(DB, CodeLanguage);
				cs.IdPlace = idPlace;
				// ID above zero updates the check; otherwise a new one is created. StateName is
				// not written.
				if (covenantSetCheckInfo.IdCovenantSetCheck > 0)
					cs.BoolCheck(cs.Load(covenantSetCheckInfo.IdCovenantSetCheck));
				cs.ApproveDate = covenantSetCheckInfo.ApproveDate;
				cs.Fulfils = covenantSetCheckInfo.Fulfils;
				cs.FulfilsInFrequency = covenantSetCheckInfo.FulfilsInFrequency;
				cs.IdApprover = covenantSetCheckInfo.IdApprover;
				cs.IdCovenantSet = covenantSetCheckInfo.IdCovenantSet;
				cs.IdData = covenantSetCheckInfo.IdData;
				cs.StateCode = covenantSetCheckInfo.StateCode;
				res.IdSavedObject = cs.MinusCheck(cs.Save(idUser));
				res.Failed = false;
				return res;
			}
            catch (Exception Exc)
            {
                res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
				log.Debug(GetLogMessage("SaveCovenantSetCheck", Exc, CodeLanguage, covenantSetCheckInfo, idUser, idPlace));
				return res;
            }
        }

		/// <summary>
		/// Uloží kontrolu ukazatele
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="covenantCheckInfo">Info o ukazateli.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveCovenantCheck(DBLib DB, string CodeLanguage, CovenantCheckInfo covenantCheckInfo, long idUser, long idPlace)
		{
            log.Debug("SaveCovenantCheck");

            var res = new SaveResult();
            try
            {
				CovenantCheck cs = new CovenantCheck(DB, CodeLanguage);
				cs.IdPlace = idPlace;
				// ID above zero updates the covenant check; otherwise a new one is created.
				if (covenantCheckInfo.IdCovenantCheck > 0)
					cs.BoolCheck(cs.Load(covenantCheckInfo.IdCovenantCheck));
				cs.BoundaryValue = covenantCheckInfo.BoundaryValue;
				cs.EvaluatedValue = covenantCheckInfo.EvaluatedValue;
				cs.EvaluatedValueDiff = covenantCheckInfo.EvaluatedValueDiff;
				cs.Fulfils = covenantCheckInfo.Fulfils;
				cs.FulfilsInFrequency = covenantCheckInfo.FulfilsInFrequency;
				cs.IdCovenantInSet = covenantCheckInfo.IdCovenantInSet;
				cs.IdCovenantSetCheck = covenantCheckInfo.IdCovenantSetCheck;
				cs.IdOperator = covenantCheckInfo.IdOperator;
				cs.IncludeInCalculation = covenantCheckInfo.IncludeInCalculation;
				res.IdSavedObject = cs.MinusCheck(cs.Save(idUser));
				res.Failed = false;
				return res;
			}
            catch (Exception Exc)
            {
                res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                log.Debug(GetLogMessage("SaveCovenantCheck", Exc, CodeLanguage, covenantCheckInfo, idUser, idPlace));
				return res;
            }
        }

		/// <summary>
		/// Vypočítá ukazatele v kontrole výkazu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idCovenantSetCheck">ID kontroly výkazu.</param>
		/// <param name="dataItemValues">Položky z dat.</param>
		/// <param name="busYearStart">Začátek ÚO</param>
		/// <param name="dataEndDate">Konec období dat</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns> Stav výpočtu.</returns>
		public static cz.belletix.isor.BaseObjects.SaveResult CalculateCovenantSetCheck(DBLib DB, long idCovenantSetCheck, DataItemValueInfo[] dataItemValues, DateTime busYearStart, DateTime dataEndDate, long idUser, long idPlace)
		{
			log.Debug("CalculateCovenantSetCheck");
			// The check is always handled under language "CZ", whatever language the caller uses
			// elsewhere.
			CovenantSetCheck cs = new CovenantSetCheck(DB, "CZ");
			var res = new SaveResult();
			bool beginTransaction = false;
			try
			{
				// začátek transakce
				beginTransaction = cs.DB.BeginTransaction();
				
				cs.BoolCheck(cs.Load(idCovenantSetCheck));
				// The reported values are indexed by item Code. If two items share a code, the
				// later one silently replaces the earlier. A null Code throws
				// ArgumentNullException from the Hashtable. An empty array still runs the
				// calculation, with no data.
				System.Collections.Hashtable htData = new System.Collections.Hashtable();
				foreach (DataItemValueInfo divInfo in dataItemValues)
					htData[divInfo.Code] = divInfo;

				// Both dates are passed unchanged to the calculation.
				cs.CalculateSetCheck(htData, busYearStart, dataEndDate, idUser);
				// "INPROCESS" is set only when the calculation left no state. A state the
				// calculation already set is kept.
				if (String.IsNullOrEmpty(cs.StateCode))
					cs.StateCode = "INPROCESS";
				// The ID returned by Save is not used as the result. The result carries the
				// requested check ID instead (next lines).
				cs.MinusCheck(cs.Save(idUser));

				res.IdSavedObject = idCovenantSetCheck;
				res.Failed = false;
				// konec transakce
				if (beginTransaction) cs.DB.CommitTransaction();
				return res;
			}
			catch (Exception ex)
			{
				res.Failed = true;
				res.IdSavedObject = Int64.MinValue;
				res.ErrorText = ex.Message;
				log.Debug(GetLogMessage("CalculateCovenantSetCheck", ex, idCovenantSetCheck, dataItemValues, busYearStart, dataEndDate, idUser, idPlace));
				if (beginTransaction) cs.DB.RollbackTransaction();
				return res;
			}
		}

		#endregion Covenant Sets and Checks

		#region Objects and Covenant Sets Properties

		/// <summary>
		/// Vrací všechny parametry sady vfýkazu
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="idCovenantSet">ID sady výkazů.</param>
		/// <returns>Parametry objektu.</returns>
        public static System.Data.DataSet GetCovenantSetPropertyValues(DBLib DB, string CodeLanguage, long idCovenantSet)
		{
			log.Debug("GetCovenantSetPropertyValues");
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                // Construction with the ID sits inside the try, so a failure here gives an empty
                // DataSet.
                CovenantSet csSet = new CovenantSet(DB, CodeLanguage, idCovenantSet);
                ds.Tables.Add(csSet.GetPropertyValues());
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetCovenantSetPropertyValues", exception, idCovenantSet, CodeLanguage));
            }
            return ds;
		}

		#endregion Objects and Covenant Sets Properties

		#region Business Units (scales)

		/// <summary>
		/// Vrací záznamy měřítek
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Adresář s informacemi o měřítkách</returns>
        public static System.Data.DataSet GetScales(DBLib DB, string CodeLanguage, bool includeInvalid)
		{
			log.Debug("GetScales");
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(Scale.GetScales(DB, CodeLanguage, includeInvalid));
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetScales", exception, CodeLanguage, includeInvalid));
            }
            return ds;
		}

		/// <summary>
		/// Vrací ID měřítka z kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="code">Kód měřítka.</param>
		/// <returns>ID měřítka.</returns>
		public static long GetIdScaleByCode(DBLib DB, string code)
		{
			log.Debug("GetIdScaleByCode");
			// There is no try and no logging; lookup errors go straight to the caller.
			return Scale.GetIdScaleByCode(DB, code);
		}

		#endregion Business Units (scales)

        #region Currency Units

		/// <summary>
		/// Vrací záznamy jednotek
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="CodeLanguage"></param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Adresář s informacemi o jednotkách</returns>
        public static System.Data.DataSet GetUnits(DBLib DB, string CodeLanguage, bool includeInvalid)
		{
			log.Debug("GetUnits");

            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                ds.Tables.Add(Unit.GetUnits(DB, CodeLanguage, includeInvalid));
            }
            catch (Exception exception)
            {
				log.Debug(GetLogMessage("GetUnits", exception, CodeLanguage, includeInvalid));
            }
            return ds;
		}

		/// <summary>
		/// Vrací ID jednotky z kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="code">Kód jednotky.</param>
		/// <returns>ID jednotky.</returns>
		public static long GetIdUnitByCode(DBLib DB, string code)
		{
			log.Debug("GetIdUnitByCode");
			return Unit.GetIdUnitByCode(DB, code);
		}

		#endregion Currency Units

		#region Covenant Sets

		/// <summary>
		/// Ukončuje platnost jednotky
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idCovenantInSet">ID jednotky.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku</returns>
        public static SaveResult EndCovenantInSet(DBLib DB, long idCovenantInSet, long idUser, long idPlace)
        {
            log.Debug("EndCovenantInSet");

            var res = new SaveResult();
            try
            {
                CovenantInSet cs = new CovenantInSet(DB, "CZ");
                // On failure IdSavedObject is not set, unlike the Save methods, which use
                // Int64.MinValue.
                if (cs.BoolCheck((cs.Load(idCovenantInSet))))
                {
                    cs.IdPlace = idPlace;
					res.IdSavedObject = cs.MinusCheck(cs.EndCovenantInSet(idUser));
					res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception exception)
            {
                res.Failed = true;
				res.ErrorText = exception.Message;
				log.Debug(GetLogMessage("EndCovenantInSet", exception, idCovenantInSet, idUser, idPlace));
				return res;
            }
		}

        #endregion Covenant Sets

        #region Language

		/// <summary>
		/// Vrací platné jazyky
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="allLanguages">Všechny jazyky? Jinak jen platné</param>
		/// <returns>Adresář jazyků</returns>
        public static System.Data.DataSet GetLanguages(DBLib DB, string codeLanguage, bool allLanguages)
        {
            baseLanguage lang = new baseLanguage(DB, codeLanguage);
            System.Data.DataSet idicSet = new System.Data.DataSet();
            // There is no try. "Valid" means valid at the current local time.
            if (allLanguages)
                idicSet.Tables.Add(lang.GetAllLanguages(codeLanguage));
            else
                idicSet.Tables.Add(lang.GetValidLanguages(codeLanguage, DateTime.Now));
            return idicSet;
        }

		/// <summary>
		/// Vrací platné jazyky
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idObject">ID objektu</param>
		/// <param name="excludeLang">Jazyky k vynechání</param>
		/// <returns>Adresář názvů objektu v jazyce</returns>
        public static System.Data.DataSet GetObjectNamesInLanguages(DBLib DB, long idObject, string[] excludeLang)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            baseLanguage lang = new baseLanguage(DB, "CZ");
            idicSet.Tables.Add(lang.GetObjectNamesInLanguages(idObject, excludeLang));
            return idicSet;
        }

		/// <summary>
		/// Vrací název objektu v aktivním jazyce
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="IdObject">ID objektu</param>
		/// <returns>Název objektu</returns>
        public static string GetObjectName(DBLib DB, string codeLanguage, long IdObject)
        {
            baseObjectName objectName = new baseObjectName(DB, codeLanguage);
            // An object with no name mapping gives an empty string rather than an error.
            if (objectName.LoadByIdObject(IdObject))
            {
                baseName name = new baseName(DB, codeLanguage);
                name.BoolCheck(name.Load(objectName.IdName));
                return name.Name;
            }
            return String.Empty;
        }

		/// <summary>
		/// Získá jazyk
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="idLanguage">ID jazyka</param>
		/// <returns>Informace o jazyce</returns>
        public static GetLanguageResult GetLanguage(DBLib DB, string codeLanguage, long idLanguage)
        {
            GetLanguageResult res = new GetLanguageResult();
            baseLanguage lang = new baseLanguage(DB, codeLanguage);
            try
            {
                if (lang.BoolCheck((lang.Load(idLanguage))))
                {
                    res.Failed = false;

                    res.Language = new LanguageInfo();
                    res.Language.Code = lang.Code;
                    res.Language.IdLanguage = idLanguage;
                    res.Language.IsSystem = lang.IsSystemBool;
                    res.Language.Name = lang.Name;
                    res.Language.SelfName = lang.SelfName;
                    res.Language.ValidFrom = lang.ValidFrom;
                    res.Language.ValidTo = lang.ValidTo;

                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Uloží název objektu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		 /// <param name="codeLanguage">Kód jazyka</param>
		/// <param name="idObject">ID objektu.</param>
		/// <param name="name">Název objektu.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveObjectName(DBLib DB, string codeLanguage, long idObject, string name, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            // The transaction opens outside the try, so a failure to begin it reaches the caller
            // as an exception.
            var beginTransaction = DB.BeginTransaction();
            try
            {
                long id = baseObject.SetName(DB, codeLanguage, idObject, name, idUser, idPlace);
                if (beginTransaction) DB.CommitTransaction();
                res.Failed = false;
                res.IdSavedObject = id;
                return res;
            }
            catch (Exception Exc)
            {
                // Errors from rollback are swallowed so that the caller receives the original
                // error text.
                try
                {
                    if (beginTransaction) DB.RollbackTransaction();
                }
                catch
                {

                }
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }			
        }

		/// <summary>
		/// Uloží jazyk
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		/// <param name="language">Informace o jazyce.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveLanguage(DBLib DB, string codeLanguage, LanguageInfo language, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseLanguage lang = new baseLanguage(DB, codeLanguage);
                lang.IdPlace = idPlace;
                // Language codes are unique; a code held by another ID is refused with -1001.
                long existIdLanguage = baseLanguage.GetIdLanguageByCode(DB, language.Code);
                if (existIdLanguage > 0 && existIdLanguage != language.IdLanguage)
                    throw new baseException("Jazyk s tímto kódem již existuje.", -1001, lang);
                if (language.IdLanguage > 0)
                    lang.BoolCheck(lang.Load(language.IdLanguage));
                lang.SelfName = language.SelfName;
                lang.IsSystemBool = language.IsSystem;
                lang.Code = language.Code;
                lang.Name = language.Name;
                lang.ValidTo = language.ValidTo;
                lang.ValidFrom = language.ValidFrom;
                lang.MinusCheck(lang.Save(idUser));
                res.Failed = false;
                // The ID is taken from the object after Save, not from Save's return value.
                res.IdSavedObject = lang.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }
        /// <summary>
        /// Ukončí platnost jazyka
        /// </summary>
        /// <param name="idLanguage">ID jazyka</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static SaveResult EndLanguage(DBLib DB, long idLanguage, long idUser, long idPlace)
        {
            var res = new SaveResult();
            try
            {
                baseLanguage lang = new baseLanguage(DB, "CZ");
                if (lang.BoolCheck((lang.Load(idLanguage))))
                {
                    // System languages cannot be ended. The check needs the loaded record, so it
                    // follows the load.
                    if (lang.IsSystemBool)
                        throw new Exception("Jazyk není možné smazat, je systémový");
                    lang.IdPlace = idPlace;
					res.IdSavedObject = lang.MinusCheck(lang.EndLanguage(idUser));
					res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
				res.Failed = true;
				res.ErrorText = Exc.Message;
				return res;
            }
		}

		#endregion Language

		#region Property

		/// <summary>
		/// Vrací ID property podle kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="propertyCode">Kód vlastnosti.</param>
		/// <returns>ID vlastnosti.</returns>
		public static long GetIdProperty(DBLib DB, string propertyCode)
		{
			return baseProperty.GetIdPropertyByCode(DB, propertyCode);
		}

		/// <summary>
		/// Vrací platné properties
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="allProperties">Všechny properties? Jinak jen platné</param>
		/// <returns>Adersář vlastností</returns>
        public static System.Data.DataSet GetProperties(DBLib DB, string codeLanguage, bool allProperties)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            if (allProperties)
                idicSet.Tables.Add(baseProperty.GetAllProperties(DB, codeLanguage));
            else
                idicSet.Tables.Add(baseProperty.GetValidProperties(DB, codeLanguage));
            return idicSet;
        }

		/// <summary>
		/// Získá vlastnost
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="idProperty">ID vlastnosti</param>
		/// <returns>Informace o vlastnosti</returns>
        public static GetPropertyResult GetProperty(DBLib DB, string codeLanguage, long idProperty)
        {
            GetPropertyResult res = new GetPropertyResult();
            baseProperty prop = new baseProperty(DB, codeLanguage);
            try
            {
                if (prop.BoolCheck((prop.Load(idProperty))))
                {
                    res.Failed = false;

                    res.Property = new PropertyInfo();
                    res.Property.Code = prop.Code;
                    res.Property.IdProperty = idProperty;
                    res.Property.IsSystem = prop.IsSystemBool;
                    res.Property.Name = prop.Name;
                    res.Property.ValidFrom = prop.ValidFrom;
                    res.Property.ValidTo = prop.ValidTo;
                    res.Property.DataType = prop.DataType;

                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Uloží vlastnost
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <param name="property">Informace o vlastnosti.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveProperty(DBLib DB, string codeLanguage, PropertyInfo property, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseProperty prop = new baseProperty(DB, codeLanguage);
                prop.IdPlace = idPlace;
                // Property codes are unique; a code held by another ID is refused with -1001.
                long existIdProperty = baseProperty.GetIdPropertyByCode(DB, property.Code);
                if (existIdProperty > 0 && existIdProperty != property.IdProperty)
                    throw new baseException("Vlastnost s tímto kódem již existuje.", -1001, prop);
                if (property.IdProperty > 0)
                    prop.BoolCheck(prop.Load(property.IdProperty));
                prop.IsSystemBool = property.IsSystem;
                prop.Code = property.Code;
                prop.Name = property.Name;
                prop.ValidTo = property.ValidTo;
                prop.ValidFrom = property.ValidFrom;
                // DataType decides which value field AddPropertyValue fills.
                prop.DataType = property.DataType;
                prop.MinusCheck(prop.Save(idUser));
                res.Failed = false;
                res.IdSavedObject = prop.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Ukončí platnost vlastnosti
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idProperty">ID vlastnosti</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static cz.belletix.isor.BaseObjects.SaveResult EndProperty(DBLib DB, long idProperty, long idUser, long idPlace)
        {
            var res = new SaveResult();
            try
            {
                baseProperty prop = new baseProperty(DB, "CZ");
                if (prop.BoolCheck((prop.Load(idProperty))))
                {
                    // System properties cannot be ended; the check follows the load.
                    if (prop.IsSystemBool)
                        throw new Exception("Vlastnost není možné smazat, je systémová");
                    prop.IdPlace = idPlace;
                    res.IdSavedObject = prop.MinusCheck(prop.EndProperty(idUser));
                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		#endregion Property

		#region PropertyValue

		/// <summary>
		/// Vrací datetime hodnotu parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu datetime.</returns>
		public static DateTime GetPropertyDateTimeValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				if (propValue.DateValue != null)
					return propValue.DateValue.Value;
			}
			// DateTime.MinValue stands for both "no value record" and "record without a date".
			return DateTime.MinValue;
		}

		/// <summary>
		/// Vrací decimal hodnotu parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu decimal.</returns>
		public static decimal GetPropertyNumberValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				if (propValue.NumberValue != null)
					return propValue.NumberValue.Value;
			}
			// Decimal.MinValue stands for a missing value, so a stored Decimal.MinValue cannot be
			// told apart from one that is missing.
			return Decimal.MinValue;
		}

		/// <summary>
		/// Vrací id parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu long.</returns>
		public static long GetPropertyExternalIdValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			decimal value = GetPropertyNumberValue(DB, idObject, codeProperty, codeLanguage);

			// The missing-value marker is carried over as Int64.MinValue.
			if (value == Decimal.MinValue)
			{
				return Int64.MinValue;
			}
			// Convert.ToInt64 rounds to the nearest even number: 2.5 becomes 2 and 3.5 becomes 4.
			// A value outside the long range throws OverflowException.
			return Convert.ToInt64(value);
		}

		/// <summary>
		/// Vrací string hodnotu parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu string.</returns>
		public static string GetPropertyStringValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				// A loaded record can return null here, while a missing record returns an empty
				// string; callers can see either.
				return propValue.StringValue;
			}
			return String.Empty;
		}

		/// <summary>
		/// Vrací text hodnotu parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu text.</returns>
		public static string GetPropertyTextValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				// As with the string value: null from a loaded record, empty string when the
				// record is missing.
				return propValue.TextValue;
			}
			return String.Empty;
		}

		/// <summary>
		/// Vrací blob hodnotu parametru
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu byte array.</returns>
		public static byte[] GetPropertyBlobValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				return propValue.BlobValue;
			}
			// Null when no value record exists.
			return null;
		}

		/// <summary>
		/// Vrací long hodnotu parametru jako ID záznamu v číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota typu long.</returns>
		public static long GetPropertyIdList(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			var propValue = LoadPropertyValue(DB, idObject, codeProperty, codeLanguage);
			if (propValue != null)
			{
				if (propValue.IdList != null)
					return propValue.IdList.Value;
			}
			// Int64.MinValue when no record exists or it holds no list ID.
			return Int64.MinValue;
		}

		/// <summary>
		/// Naplní a vrací objekt basePropertyValue
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <returns>Hodnota objektu basePropertyValue.</returns>
		private static basePropertyValue LoadPropertyValue(DBLib DB, long idObject, string codeProperty, string codeLanguage)
		{
			basePropertyValue propValue = new basePropertyValue(DB, codeLanguage);
			// Null when no value exists for this object and property code.
			if (propValue.Load(idObject, codeProperty))
			{
				return propValue;
			}
			return null;
		}

		/// <summary>
		/// Přidá novou hodnotu parametru.
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="value">Hodnota.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
		public static cz.belletix.isor.BaseObjects.SaveResult AddPropertyValue(DBLib DB, long idObject, string codeProperty, object value, long idPlace, long idUser)
		{
			var res = new SaveResult();
			try
			{
				basePropertyValue propValue = new basePropertyValue(DB, "CZ");
				// An existing value for the same object and property is loaded and overwritten, so
				// each object holds at most one value per property code through this method.
				if (basePropertyValue.ExistPropertyValueForObject(DB, idObject, codeProperty))
				{
					propValue.BoolCheck(propValue.Load(idObject, codeProperty));
				}
				propValue.Id0 = idObject;
				// The property's metadata supplies its ID and data type. If it cannot be loaded,
				// its ErrorText is rethrown.
				GetPropertyResult property = GetProperty(DB, "CZ", GetIdProperty(DB, codeProperty));
				if (property.Failed)
				{
					throw new Exception(property.ErrorText);
				}

				// Data type letters: S is string, T is text, N is number, L is list item ID, D is
				// date and B is blob. Only the matching field is set; the other fields keep what
				// was loaded.
				switch (property.Property.DataType)
				{
					case "S":
						// A null value throws NullReferenceException here.
						propValue.StringValue = value.ToString();
						break;
					case "T":
						propValue.TextValue = value.ToString();
						break;
					case "N":
						// Convert on a null value gives 0 for N and L and DateTime.MinValue for D,
						// with no error. Strings are parsed using the current culture.
						propValue.NumberValue = Convert.ToDecimal(value);
						break;
					case "L":
						propValue.IdList = Convert.ToInt64(value);
						break;
					case "D":
						propValue.DateValue = Convert.ToDateTime(value);
						break;
					case "B":
						// Only a byte[] is accepted; any other type throws InvalidCastException.
						propValue.BlobValue = (byte[])(value);
						break;
					default:
						throw new Exception(String.Format("Typ vlastnosti {0} není definován",  property.Property.DataType));
				}
				
				propValue.IdPlace = idPlace;
				propValue.IdProperty = property.Property.IdProperty;
				// Validity restarts at the current time even when an existing value is updated.
				propValue.ValidFrom = DateTime.Now;
				propValue.ValidTo = Util.MaxDate;

				res.IdSavedObject = propValue.MinusCheck(propValue.Save(true, idUser));
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.ErrorText = Exc.Message;
			}
			return res;
		}

		/// <summary>
		/// Ukončí platnost parametru objektu.
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idObject">ID objektu.</param>
		/// <param name="codeProperty">Kód parametru.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
		public static cz.belletix.isor.BaseObjects.SaveResult RemovePropertyValue(DBLib DB, long idObject, string codeProperty, long idPlace, long idUser)
		{
			var res = new SaveResult();
			// Zero means no value existed, so there was nothing to end; this is not a failure.
			res.IdSavedObject = 0;
			try
			{
				basePropertyValue propValue = new basePropertyValue(DB, "CZ");
				if (basePropertyValue.ExistPropertyValueForObject(DB, idObject, codeProperty))
				{
					propValue.BoolCheck(propValue.Load(idObject, codeProperty));
					propValue.IdPlace = idPlace;
					// The end time is set one second before now rather than at now, the same
					// pattern used in SaveList and EndRelationShipRoleId.
					propValue.ValidTo = DateTime.Now.AddSeconds(-1);

					res.IdSavedObject = propValue.MinusCheck(propValue.Save(true, idUser));
				}
			}
			catch (Exception Exc)
			{
				res.Failed = true;
				res.ErrorText = Exc.Message;
			}
			return res;
		}

        /// <summary>
		/// Vrací všechny parametry pro vybrané objekty
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="IdObject">ID objektu.</param>
		/// <returns>Parametry objektu.</returns>
        public static System.Data.DataSet GetObjectsPropertyValues(DBLib DB, long[] IdObject)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(baseObject.GetObjectsPropertyValues(DB, IdObject));
            return ds;
        }

		#endregion PropertyValue

		#region RoleTypeGroups

		/// <summary>
		/// Vrací platné skupiny vztahů
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		/// <returns>Adresář skupin vztahů</returns>
        public static System.Data.DataSet GetRoleTypeGroups(DBLib DB, string codeLanguage)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            idicSet.Tables.Add(baseRoleTypeGroup.GetRoleTypeGroups(DB, codeLanguage));
            return idicSet;
        }

		/// <summary>
		/// Získá vztah
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="idRoleTypeGroup">ID vztahu</param>
		/// <returns>Informace o vztahu</returns>
        public static GetRoleTypeGroupResult GetRoleTypeGroup(DBLib DB, string codeLanguage, long idRoleTypeGroup)
        {
            GetRoleTypeGroupResult res = new GetRoleTypeGroupResult();
            baseRoleTypeGroup rol = new baseRoleTypeGroup(DB, codeLanguage);
            try
            {
                if (rol.BoolCheck((rol.Load(idRoleTypeGroup))))
                {
                    res.Failed = false;
                    res.RoleTypeGroup = new RoleTypeGroupInfo();
                    res.RoleTypeGroup.Code = rol.Code;
                    res.RoleTypeGroup.IdRoleTypeGroup = idRoleTypeGroup;
                    res.RoleTypeGroup.Name = rol.Name;
                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Uloží skupinu vztahů
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <param name="roleTypeGroup">Informace o skupině vztahů.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveRoleTypeGroup(DBLib DB, string codeLanguage, RoleTypeGroupInfo roleTypeGroup, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseRoleTypeGroup rol = new baseRoleTypeGroup(DB, codeLanguage);
                rol.IdPlace = idPlace;
                long existIdRoleTypeGroup = baseRoleTypeGroup.GetIdRoleTypeGroupByCode(DB, roleTypeGroup.Code);
                // Group codes are unique; a code held by another ID is refused with -1001.
                if (existIdRoleTypeGroup > 0 && existIdRoleTypeGroup != roleTypeGroup.IdRoleTypeGroup)
                    throw new baseException("Skupina vztahů s tímto kódem již existuje.", -1001, rol);
                if (roleTypeGroup.IdRoleTypeGroup > 0)
                    rol.BoolCheck(rol.Load(roleTypeGroup.IdRoleTypeGroup));
                rol.Code = roleTypeGroup.Code;
                rol.Name = roleTypeGroup.Name;
                rol.MinusCheck(rol.Save(idUser));
                res.Failed = false;
                res.IdSavedObject = rol.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Vrací ID skupiny vztahů podle kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny vztahů.</param>
		/// <returns>ID skupiny vztahů.</returns>
		public static long GetIdRoleTypeGroupByCode(DBLib DB, string codeRoleTypeGroup)
		{
			return baseRoleTypeGroup.GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup);
		}

        #endregion RoleTypeGroups

		#region Relatonships

        #region RoleTypes

		/// <summary>
		/// Vrací platné typy vztahů pro vybranou skupinu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="idRoleTypeGroup">ID skupiny vztahů</param>
		/// <returns>Adresář typů vztahů</returns>
        public static System.Data.DataSet GetRoleTypes(DBLib DB, string codeLanguage, long idRoleTypeGroup)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            baseRoleTypeGroup rol = new baseRoleTypeGroup(DB, codeLanguage, idRoleTypeGroup);
            idicSet.Tables.Add(rol.GetRoleTypes());
            return idicSet;
        }

		/// <summary>
		/// Získá typ vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód language</param>
		 /// <param name="idRoleType">ID typu vztahu</param>
		/// <returns>Informace o vztahu</returns>
        public static GetRoleTypeResult GetRoleType(DBLib DB, string codeLanguage, long idRoleType)
        {
            GetRoleTypeResult res = new GetRoleTypeResult();
            baseRoleType rol = new baseRoleType(DB, codeLanguage);
            try
            {
                if (rol.BoolCheck((rol.Load(idRoleType))))
                {
                    res.Failed = false;
                    res.RoleType = new RoleTypeInfo();
                    res.RoleType.Code = rol.Code;
                    res.RoleType.IdRoleType = rol.ID;
                    res.RoleType.IdRoleTypeGroup = rol.IdRoleTypeGroup;
                    res.RoleType.Name = rol.Name;
                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Uloží typ vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <param name="roleType">Informace o typu vztahu.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveRoleType(DBLib DB, string codeLanguage, RoleTypeInfo roleType, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseRoleType rol = new baseRoleType(DB, codeLanguage);
                rol.IdPlace = idPlace;
                // Type codes are unique only within their group, so the same code may exist in
                // different groups.
                long existIdRoleType = baseRoleType.GetIdRoleTypeByCodeAndGroup(DB, roleType.Code, roleType.IdRoleTypeGroup);
                if (existIdRoleType > 0 && existIdRoleType != roleType.IdRoleType)
                    throw new baseException("Vztah s tímto kódem v této skupině již existuje.", -1001, rol);
                if (roleType.IdRoleType > 0)
                    rol.BoolCheck(rol.Load(roleType.IdRoleType));
                rol.Code = roleType.Code;
                rol.Name = roleType.Name;
                rol.IdRoleTypeGroup = roleType.IdRoleTypeGroup;
                rol.MinusCheck(rol.Save(idUser));
                res.Failed = false;
                res.IdSavedObject = rol.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Vrací ID typu vztahu podle kódů
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeRoleType">Kód typu vztahu.</param>
		/// <param name="idRoleTypeGroup">ID skupiny vztahů.</param>
		/// <returns>ID typu vztahu.</returns>
		public static long GetIdRoleTypeByCode(DBLib DB, string codeRoleType, long idRoleTypeGroup)
		{
			// Despite the name, the lookup needs the group ID as well as the code.
			return baseRoleType.GetIdRoleTypeByCodeAndGroup(DB, codeRoleType, idRoleTypeGroup);
		}

        #endregion RoleTypes
        #endregion Relationships

        #region List Functions

        #region ListGroups

		/// <summary>
		/// Vrací platné číselníky
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="allListGroups">Všechny číselníky? Jinak jen platné</param>
		/// <returns>Adresář číselníků</returns>
        public static System.Data.DataSet GetListGroups(DBLib DB, string codeLanguage, bool allListGroups)
        {
            baseListGroup lg = new baseListGroup(DB, codeLanguage);
            System.Data.DataSet lgSet = new System.Data.DataSet();
            // The validity filter is applied at the current local time unless allListGroups is
            // set.
            lgSet.Tables.Add(lg.GetListGroups(codeLanguage, DateTime.Now, allListGroups));
            return lgSet;
        }

        public static System.Data.DataSet GetListGroupsExclude(DBLib DB, string codeLanguage, bool allListGroups, string excludeCode)
        {
            baseListGroup lg = new baseListGroup(DB, codeLanguage);
            System.Data.DataSet lgSet = new System.Data.DataSet();
            // Same as GetListGroups, but the list group with excludeCode is left out.
            lgSet.Tables.Add(lg.GetListGroups(codeLanguage, DateTime.Now, allListGroups, excludeCode));
            return lgSet;
        }

		/// <summary>
		/// Získá číselník
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="idListGroup">ID číselníku</param>
		/// <returns>Informace o číselníku</returns>
        public static GetListGroupResult GetListGroup(DBLib DB, string codeLanguage, long idListGroup)
        {
            GetListGroupResult res = new GetListGroupResult();
            baseListGroup listGroup = new baseListGroup(DB, codeLanguage);
            try
            {
                if (listGroup.BoolCheck((listGroup.Load(idListGroup))))
                {
                    res.ListGroup = new ListGroupInfo();
                    res.Failed = false;

                    res.ListGroup.Code = listGroup.Code;
                    res.ListGroup.IdListGroup = idListGroup;
                    res.ListGroup.IdListGroupOver = listGroup.IdListGroupOver;
                    res.ListGroup.IsSystem = listGroup.IsSystemBool;
                    res.ListGroup.Name = listGroup.Name;
                    res.ListGroup.ValidFrom = listGroup.ValidFrom;
                    res.ListGroup.ValidTo = listGroup.ValidTo;
					return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
		}

		/// <summary>
		/// Vrací ID číselníku podle kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="listGroupCode">Kód číselníku.</param>
		/// <returns>ID číselníku.</returns>
		public static long GetIdListGroupByCode(DBLib DB, string listGroupCode)
		{
			// The callee returns the group ID, not the group itself.
			return baseListGroup.GetListGroupByCode(DB, listGroupCode);
		}

		/// <summary>
		/// Uloží číselník
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <param name="listGroup">Informace o číselníku.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveListGroup(DBLib DB, string codeLanguage, ListGroupInfo listGroup, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseListGroup list = new baseListGroup(DB, codeLanguage);
                list.IdPlace = idPlace;
                // List group codes are unique; a code held by another ID is refused with -1001.
                long existIdListGroup = baseListGroup.GetListGroupByCode(DB, listGroup.Code);
                if (existIdListGroup > 0 && existIdListGroup != listGroup.IdListGroup)
                    throw new baseException("Číselník s tímto kódem již existuje.", -1001, list);
                if (listGroup.IdListGroup > 0)
                    list.BoolCheck(list.Load(listGroup.IdListGroup));
                list.Code = listGroup.Code;
                list.Name = listGroup.Name;
                list.ValidFrom = listGroup.ValidFrom;
                list.ValidTo = listGroup.ValidTo;
                list.IsSystemBool = listGroup.IsSystem;
                list.IdListGroupOver = listGroup.IdListGroupOver;
                list.MinusCheck(list.Save(idUser));

                res.Failed = false;
                res.IdSavedObject = list.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

        /// <summary>
        /// Ukončí platnost číselníku
        /// </summary>
        /// <param name="idListGroup"></param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public SaveResult EndListGroup(DBLib DB, long idListGroup, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseListGroup list = new baseListGroup(DB, "CZ");
                if (list.BoolCheck((list.Load(idListGroup))))
                {
                    if (list.IsSystemBool)
                        throw new Exception("číselník není možné smazat, je systémový");
                    list.IdPlace = idPlace;
                    // Failed is set before EndListGroup runs; if that call throws, the catch sets
                    // it back to true.
                    res.Failed = false;

                    res.IdSavedObject = list.MinusCheck(list.EndListGroup(idUser));
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

        #endregion ListGroups

        #region Lists

		/// <summary>
		/// Vrací platné položky číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="IdListGroup">ID číselníku</param>
		 /// <param name="allLists">Všechny položky? Jinak jen platné</param>
		/// <returns>Adresář položek</returns>
        public static System.Data.DataSet GetLists(DBLib DB, string codeLanguage, long IdListGroup, bool allLists)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            baseListGroup listGroup = new baseListGroup(DB, codeLanguage);
            // There is no try, so an unknown group ID throws to the caller.
            listGroup.BoolCheck(listGroup.Load(IdListGroup));
            if (allLists)
            {
                idicSet.Tables.Add(listGroup.GetAllLists());
            }
            else idicSet.Tables.Add(listGroup.GetValidLists());
            return idicSet;
        }

		/// <summary>
		/// Vrací platné položky číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="ListGroupCode">Kód číselníku</param>
		 /// <param name="allLists">Všechny položky? Jinak jen platné</param>
		/// <returns>Adresář položek</returns>
        public static System.Data.DataSet GetListsByGroupCode(DBLib DB, string codeLanguage, string ListGroupCode, bool allLists)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            baseListGroup listGroup = new baseListGroup(DB, codeLanguage);
            // The group is resolved by code and then loaded; an unknown code throws to the caller.
            listGroup.BoolCheck(listGroup.Load(baseListGroup.GetListGroupByCode(DB,ListGroupCode)));
            if (allLists)
            {
                idicSet.Tables.Add(listGroup.GetAllLists());
            }
            else idicSet.Tables.Add(listGroup.GetValidLists());
            return idicSet;
        }

		/// <summary>
		/// Získá položku číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		 /// <param name="IdList">ID položky číselníku</param>
		/// <returns>Informace o položce číselníku</returns>
        public static GetListResult GetList(DBLib DB, string codeLanguage, long IdList)
        {
            baseList lis = new baseList(DB, codeLanguage);
            GetListResult res = new GetListResult();
            try
            {
                if (lis.BoolCheck((lis.Load(IdList))))
                {
                    res.List = new ListInfo();
                    res.List.Code = lis.Code;
                    res.List.IdList = IdList;
                    res.List.IdListGroup = lis.IdListGroup;
                    res.List.IsSystem = lis.IsSystemBool;
                    res.List.Name = lis.Name;
                    res.List.OrderNum = lis.OrderNum;
                    res.List.ValidFrom = lis.ValidFrom;
                    res.List.ValidTo = lis.ValidTo;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Vrací ID listu podle kódu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		 /// <param name="listCode">Kód položky.</param>
		 /// <param name="IdListGroup">ID číselníku</param>
		/// <returns>ID položky číselníku.</returns>
        public static long GetListByCode(DBLib DB, string listCode, long IdListGroup)
        {
            return baseList.GetIdByCode(DB, listCode, IdListGroup);
        }

		/// <summary>
		/// Vrací ID položky číselníku podle kódů
		/// </summary>
		/// <param name="DB">Databáze.</param>
		 /// <param name="ListCode">Kód položky číselníku</param>
		 /// <param name="ListGroupCode">Kód číselníku</param>
		/// <returns>ID položky číselníku</returns>
        public static long GetListByCodeCode(DBLib DB, string ListCode, string ListGroupCode)
        {
            return baseList.GetIdByCodeCode(DB, ListCode, ListGroupCode);
        }

		/// <summary>
		/// Uloží položku číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		/// <param name="list">Informace o položce číselníku.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult SaveList(DBLib DB, string codeLanguage, ListInfo list, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseList ls = new baseList(DB, codeLanguage);
                ls.IdPlace = idPlace;
                // Code uniqueness within the group is not checked here.
                if (list.IdList > 0)
                    ls.BoolCheck(ls.Load(list.IdList));
                ls.Name = list.Name;
                ls.Code = list.Code;
                ls.IdListGroup = list.IdListGroup;
                // DateTime.MinValue from the caller means "not given". ValidFrom then defaults to
                // one second ago, and ValidTo to a fixed far-future date.
                if (list.ValidFrom != DateTime.MinValue)
                    ls.ValidFrom = list.ValidFrom;
                else
                    ls.ValidFrom = System.DateTime.Now.AddSeconds(-1);
                if (list.ValidTo != DateTime.MinValue)
                    ls.ValidTo = list.ValidTo;
                else
                    ls.ValidTo = new DateTime(2999, 1, 1);
                ls.IsSystemBool = list.IsSystem;
                // Int64.MinValue means "not given". The item is then placed after the current
                // maximum of its group; with a maximum of 7 it gets 8.
                if (list.OrderNum != Int64.MinValue )
                    ls.OrderNum = list.OrderNum;
                else
                    ls.OrderNum = cz.belletix.isor.BaseObjects.baseListGroup.GetListGroupMaxOrdernum(DB, list.IdListGroup) + 1;
                ls.MinusCheck(ls.Save(idUser));
                res.Failed = false;
                res.IdSavedObject = ls.ID;
                return res;
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

		/// <summary>
		/// Ukončí platnost položky číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="idList">ID položky číselníku.</param>
		/// <param name="idUser">ID uživatele.</param>
		/// <param name="idPlace">ID místa.</param>
		/// <returns>Informace o záznamu a výsledku.</returns>
        public static SaveResult EndList(DBLib DB, long idList, long idUser, long idPlace)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseList ls = new baseList(DB, "CZ");
                if (ls.BoolCheck((ls.Load(idList))))
                {
                    // System items cannot be ended; the check follows the load.
                    if (ls.IsSystemBool)
                        throw new Exception("číselník není možné smazat, je systémový");
                    ls.IdPlace = idPlace;
                    res.Failed = false;
                    res.IdSavedObject = ls.MinusCheck(ls.EndList(idUser));
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
                return res;
            }
        }

        #endregion Lists

        #endregion List Functions

        #region Properties

		/// <summary>
		/// Získá možné vlastnosti pro objekt
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka.</param>
		 /// <param name="idObject">ID objektu.</param>
		/// <returns>Adresář vlastností</returns>
        public static System.Data.DataSet GetAllowedProperties(DBLib DB, string codeLanguage, long idObject)
        {
            System.Data.DataSet idicSet = new System.Data.DataSet();
            idicSet.Tables.Add(baseObject.GetAllowedProperties(DB, codeLanguage, idObject));
            return idicSet;
        }

		/// <summary>
		/// Přidá možnou vlastnost objektu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeProperty">Kód vlastnosti.</param>
		/// <param name="IdObject">ID objektu.</param>
		/// <param name="IdUser">ID uživatele.</param>
		/// <param name="IdPlace">ID místa.</param>
		/// <returns>ID uživatele</returns>
        public static long AddAllowedProperty(DBLib DB, string codeProperty, long IdObject, long IdUser, long IdPlace)
        {
            return baseObject.AddAllowedProperty(DB, codeProperty, IdObject, IdUser, IdPlace);
        }

		/// <summary>
		/// Zakáže povolenou vlastnost pro objekt
		/// </summary>
		/// <param name="codeProperty">Kód ovolené vlastnosti.</param>
		/// <param name="IdObject">ID objektu.</param>
		/// <param name="IdUser">ID uživatele.</param>
		/// <param name="IdPlace">ID místa.</param>
        public static void EndAllowedProperty (DBLib DB, string codeProperty, long IdObject, long IdUser, long IdPlace)
        {
            baseObject.EndAllowedProperty (DB, codeProperty, IdObject, IdUser, IdPlace);
        }

        #endregion Properties

        #region Log

		/// <summary>
		/// Získá systémový log pro objekt a operaci
		/// </summary>
		/// <param name="DB">Databáze.</param>
		 /// <param name="idObject">ID objektu.</param>
		 /// <param name="operation">Název systémové operace</param>
		/// <returns>Informace o logu</returns>
        public static GetLogResult GetLog(DBLib DB, long idObject, string operation)
        {
            GetLogResult res = new GetLogResult();
            try
            {
                baseLog logEntry = new baseLog(DB, "CZ");
                if (logEntry.Load(idObject, operation))
                {

                    res.Failed = false;
                    res.ErrorText = String.Empty;
                    res.Log.DateTime = logEntry.DateTime;
                    res.Log.Id0 = logEntry.Id0;
                    res.Log.IdLog = logEntry.ID;
                    res.Log.IdLogPlace = logEntry.IdLogPlace;
                    res.Log.IdUser = logEntry.IdUser;
                    res.Log.Note = logEntry.Note;
                    res.Log.Operation = logEntry.Operation;
                    res.Log.Result = logEntry.Result;
                }
            }
            catch (Exception Exc)
            {
                res.Failed = true;
                res.ErrorText = Exc.Message;
            }
            return res;
        }

        #endregion Log

        #region System methods

        /// <summary>
        /// Vrací ID typu stavu podle kódu.
        /// </summary>
        /// <param name="DB">Databáze.</param>
        /// <param name="codeStateType">Kód typu stavu.</param>
		/// <returns>ID typu stavu</returns>
        public static long GetIdStateByCode(DBLib DB, string codeStateType)
        {
            return baseObjectState.GetIdStateByCode(DB, codeStateType);
        }

        /// <summary>
        /// Vrací kód stavu pro objekt.
        /// </summary>
        /// <param name="DB">Databáze.</param>
        /// <param name="idObject">ID objektu.</param>
        /// <returns>Kód typu stavu.</returns>
        public static string GetObjectStateCode(DBLib DB, long idObject)
        {
            baseObjectState objState = new baseObjectState(DB, "CZ");
            // The object's state type is stored as a list item, so its code is read from that list
            // item.
            objState.BoolCheck(objState.LoadByIdObject(idObject));
            baseList lis = new baseList(DB, "CZ");
            lis.BoolCheck(lis.Load(objState.IdStateType));
            return lis.Code;
        }

        #endregion System methods
        #endregion Methods

		#region Related Objects
        /// <summary>
        /// Vrací vazbu pro pozici objektu, objekt a skupinu a typ vztahu.
        /// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="myPosition">Je hledaný objekt ve vztahu primární nebo sekundární (0-primární, 1-sekundární).</param>
		/// <param name="idObject">Id hledaného objektu ve vztahu.</param>
		/// <param name="roleTypeCode">Kód typu vztahu.</param>
		/// <param name="roleTypeGroup">Kód skupiny typu vztahu.</param>
        /// <returns></returns>
        public static GetRelationShipResult GetIdRelationShipRoleByPosition(DBLib DB, byte myPosition, long idObject, string roleTypeCode, string roleTypeGroup)
        {
            GetRelationShipResult res = new GetRelationShipResult();
            try
            {
                baseRelationship rol = new baseRelationship(DB, "CZ");

                // Looks up a relationship by the object's position, the type code and the group
                // code; no match counts as a failure.
                if (rol.Load(myPosition, idObject, roleTypeCode, roleTypeGroup))
                {
                    // IdRelationShipRole is not filled in this result; only GetRelationShipRoles
                    // sets it.
                    res.GetRelationShip = new GetRelationShipInfo();
                    res.GetRelationShip.Id0 = rol.Id0;
                    res.GetRelationShip.Id1 = rol.Id1;
                    res.GetRelationShip.IdRoleType = rol.IdRoleType;
                    res.GetRelationShip.NumberValue1 = rol.NumberValue1;
                    res.GetRelationShip.ValidFrom = rol.ValidFrom;
                    res.GetRelationShip.ValidTo = rol.ValidTo;
                    res.Failed = false;
                    res.ErrorText = string.Empty;
                }
                else
                {
                    throw new Exception("Objekt se nepodařilo načíst");
                }
            }
            catch (Exception exception)
            {
                res.Failed = true;
                res.ErrorText = exception.Message;
            }

            return res;
        }

		/// <summary>
		/// Vrací vztah na základě ID0, ID1 a typu vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="id1">Sekundární objekt</param>
		/// <param name="idRoleType">Typ vztahu</param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Vztah</returns>
        public static GetRelationShipResult GetIdRelationShipRole(DBLib DB, long id0, long id1, long idRoleType, bool includeInvalid)
        {
            GetRelationShipResult res = new GetRelationShipResult();
            try
            {
                baseRelationship rol = new baseRelationship(DB, "CZ");

                if (rol.Load(id0, id1, idRoleType, includeInvalid))
                {
                    res.GetRelationShip = new GetRelationShipInfo();
                    res.GetRelationShip.Id0 = rol.Id0;
                    res.GetRelationShip.Id1 = rol.Id1;
                    res.GetRelationShip.IdRoleType = rol.IdRoleType;
                    res.GetRelationShip.NumberValue1 = rol.NumberValue1;
                    res.GetRelationShip.ValidFrom = rol.ValidFrom;
                    res.GetRelationShip.ValidTo = rol.ValidTo;
                    res.Failed = false;
                    res.ErrorText = string.Empty;
                }
                else
                {
                    throw new Exception("Objekt se nepodařilo načíst");
                }
            }
            catch (Exception exception)
            {
                res.Failed = true;
                res.ErrorText = exception.Message;
            }

            return res;
        }

		/// <summary>
		/// Vrací vztah na základě ID0, ID1 a typu vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="id1">Sekundární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Vztah</returns>
        public static GetRelationShipResult GetIdRelationShipRoleByCode(DBLib DB, long id0, long id1, string codeRoleType, string codeRoleTypeGroup, bool includeInvalid)
        {
            // The group code is resolved first and its ID is used to find the type. These lookups
            // sit outside any try, so their errors reach the caller.
            long roleType = GetIdRoleTypeByCode(DB, codeRoleType, GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup));
            return GetIdRelationShipRole(DB, id0, id1, roleType, includeInvalid);
        }

		/// <summary>
		/// Přidá vztah objektů
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="id1">Sekundární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="ignoreExistRelation">Ignorovat existující vztah?</param>
		/// <param name="IdUser">ID uživatele</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static cz.belletix.isor.BaseObjects.SaveResult AddRelationShipRole(DBLib DB, long id0, long id1, string codeRoleType, string codeRoleTypeGroup, bool ignoreExistRelation, long IdUser)
        {
            cz.belletix.isor.BaseObjects.SaveResult res = new SaveResult();
            try
            {
                // The type goes by code and the group by resolved ID. The callee takes the user
                // before ignoreExistRelation, the reverse of this method's parameters.
                res.IdSavedObject = baseRoleType.AddRelationShipRole(DB, id0, id1, codeRoleType, GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup), IdUser, ignoreExistRelation);
                res.Failed = false;
            }
            catch (Exception exception)
            {
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = exception.Message;
                res.Failed = true;
            }
            return res;
        }

		/// <summary>
		/// Přidá vztah na položku číselníku
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="codeList">Kód položky číselníku</param>
		/// <param name="codeListGroup">Kód číselníku</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="ignoreExistRelation">Ignorovat existující vztah?</param>
		/// <param name="IdUser">ID uživatele</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static cz.belletix.isor.BaseObjects.SaveResult AddRelationShipRoleToListItem(DBLib DB, long id0, string codeList, string codeListGroup, string codeRoleType, string codeRoleTypeGroup, bool ignoreExistRelation, long IdUser)
        {
            cz.belletix.isor.BaseObjects.SaveResult res = new SaveResult();
            try
            {
                // The secondary object is the list item found by its own code and its group's
                // code.
                long id1 = baseList.GetIdByCodeCode(DB, codeList, codeListGroup);

                res.IdSavedObject = baseRoleType.AddRelationShipRole(DB, id0, id1, codeRoleType, GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup), IdUser, ignoreExistRelation);
                res.Failed = false;
            }
            catch (Exception exception)
            {
                res.IdSavedObject = Int64.MinValue;
                res.ErrorText = exception.Message;
                res.Failed = true;
            }
            return res;
        }

		/// <summary>
		/// Ukončí platnost vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="IdRelationShipRole">ID vztahu</param>
		/// <param name="IdUser">ID uživatele</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static SaveResult EndRelationShipRoleId(DBLib DB, long IdRelationShipRole, long IdUser)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseRelationship rol = new baseRelationship(DB, "CZ");
                // ValidTo is moved one second into the past and saved; Save takes no user here.
                if (rol.BoolCheck((rol.Load(IdRelationShipRole))))
                {
                    rol.ValidTo = System.DateTime.Now.AddSeconds(-1);
                    res.IdSavedObject = rol.MinusCheck(rol.Save());
                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception exception)
            {
                res.Failed = true;
                res.ErrorText = exception.Message;
                return res;
            }
        }

		/// <summary>
		/// Ukončí platnost vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="id1">Sekundární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="idUser">ID uživatele</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static cz.belletix.isor.BaseObjects.SaveResult EndRelationShipRole(DBLib DB, long id0, long id1, string codeRoleType, string codeRoleTypeGroup, long idUser)
        {
            SaveResult res = new SaveResult();
            try
            {
                baseRelationship rol = new baseRelationship(DB, "CZ");
                long roleType = GetIdRoleTypeByCode(DB, codeRoleType, GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup));
                // Only a currently valid relationship is loaded (includeInvalid false). The same
                // IDs and type are then passed to EndRelationship.
                if (rol.BoolCheck((rol.Load(id0, id1, roleType, false))))
                {
                    rol.Id0 = id0;
                    rol.Id1 = id1;
                    rol.IdRoleType = roleType;

                    res.IdSavedObject = rol.MinusCheck( rol.EndRelationship(id0, id1, roleType));
                    res.Failed = false;
                    return res;
                }
                throw new Exception("Objekt se nepodařilo načíst");
            }
            catch (Exception exception)
            {

                res.Failed = true;
                res.ErrorText = exception.Message;
                return res;
            }
        }

		/// <summary>
		/// Ukončí platnosti vztahu podle daného typu vztahu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="IdUser">ID uživatele</param>
		/// <returns>Informace o akci a stavu jejího provedení</returns>
        public static cz.belletix.isor.BaseObjects.SaveResult EndRelationShipRoles(DBLib DB, long id0, string codeRoleType, string codeRoleTypeGroup, long IdUser)
        {
            SaveResult res = new SaveResult();
            // There is no try; position 0 is used. Only a return value of exactly 1 counts as
            // success, and any other result reports LastErrorMessage.
            baseRelationship rol = new baseRelationship(DB, "CZ", id0);
            if (rol.EndRelationship(0, codeRoleType, codeRoleTypeGroup) == 1)
            {
                res.Failed = false;
            }
            else
            {
                res.Failed = true;
                res.ErrorText = rol.LastErrorMessage;
            }
            return res;
        }

		/// <summary>
		/// Získá vztah
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="IdRealtionShipRole">ID vztahu</param>
		/// <returns>Informace o vztahu</returns>
        public static GetRelationShipResult GetRelationShipRole(DBLib DB, long IdRealtionShipRole)
        {
            GetRelationShipResult res = new GetRelationShipResult();
            try
            {
                baseRelationship rol = new baseRelationship(DB, "CZ");
                if (rol.Load(IdRealtionShipRole))
                {
                    res.GetRelationShip = new GetRelationShipInfo();
                    res.GetRelationShip.Id0 = rol.Id0;
                    res.GetRelationShip.Id1 = rol.Id1;
                    res.GetRelationShip.IdRoleType = rol.IdRoleType;
                    res.GetRelationShip.NumberValue1 = rol.NumberValue1;
                    res.GetRelationShip.ValidFrom = rol.ValidFrom;
                    res.GetRelationShip.ValidTo = rol.ValidTo;
                    res.Failed = false;
                    res.ErrorText = string.Empty;
                }
                else
                {
                    throw new Exception("Objekt se nepodařilo načíst");
                }
            }
            catch (Exception ex)
            {
                res.Failed = true;
                res.ErrorText = ex.Message;
            }
            return res;
        }

		/// <summary>
		/// Vrací vztahy objektu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		/// <param name="id0">Primární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Adresář vztahů</returns>
        public static GetRelationShipsResult GetRelationShipRoles(DBLib DB, string codeLanguage, long id0, string codeRoleType, string codeRoleTypeGroup, bool includeInvalid)
        {
            GetRelationShipsResult res = new GetRelationShipsResult();
            baseRelationship rol = new baseRelationship(DB, codeLanguage, id0);
            // The query runs before the try, so its errors reach the caller. The array is sized to
            // the row count before any record is loaded.
            System.Data.DataTable dt = rol.GetRelationships(0, codeRoleType, codeRoleTypeGroup, includeInvalid);
            res.GetRelationShips = new GetRelationShipInfo[dt.Rows.Count];
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    baseRelationship rol2 = new baseRelationship(DB, codeLanguage);
                    long IdRoleship = System.Convert.ToInt64(dt.Rows[i]["IDRELATIONSHIPROLE"]);
                    // Each row is reloaded by its ID. If one load fails, the entries before it
                    // stay filled, the rest stay null, and Failed is set.
                    rol2.BoolCheck(rol2.Load(IdRoleship));
                    GetRelationShipInfo relshpinfo = new GetRelationShipInfo();
                    relshpinfo.IdRelationShipRole = IdRoleship;
                    relshpinfo.Id0 = rol2.Id0;
                    relshpinfo.Id1 = rol2.Id1;
                    relshpinfo.IdRoleType = rol2.IdRoleType;
                    relshpinfo.ValidFrom = rol2.ValidFrom;
                    relshpinfo.ValidTo = rol2.ValidTo;
                    relshpinfo.NumberValue1 = rol2.NumberValue1;
                    res.GetRelationShips[i] = relshpinfo;
                }
                res.Failed = false;
            }
            catch (Exception exception)
            {
                res.Failed = true;
                res.ErrorText = exception.Message;
            }
            return res;
        }

		/// <summary>
		/// Vrací vztahy objektu
		/// </summary>
		/// <param name="DB">Databáze.</param>
		/// <param name="codeLanguage">Kód jazyka</param>
		/// <param name="id1">Sekundární objekt</param>
		/// <param name="codeRoleType">Kód typu vztahu</param>
		/// <param name="codeRoleTypeGroup">Kód skupiny typů vztahu</param>
		/// <param name="includeInvalid">Zahrnout neplatné</param>
		/// <returns>Adresář vztahů</returns>
        public static GetRelationShipsResult GetRelationShipRolesSecondary(DBLib DB, string codeLanguage, long id1, string codeRoleType, string codeRoleTypeGroup, bool includeInvalid)
        {
            GetRelationShipsResult res = new GetRelationShipsResult();
            baseRelationship rol = new baseRelationship(DB, codeLanguage, id1);
            // Same as GetRelationShipRoles, but with position 1, looking from the secondary
            // object.
            System.Data.DataTable dt = rol.GetRelationships(1, codeRoleType, codeRoleTypeGroup, includeInvalid);
            res.GetRelationShips = new GetRelationShipInfo[dt.Rows.Count];
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    baseRelationship rol2 = new baseRelationship(DB, codeLanguage);
                    long IdRoleship = System.Convert.ToInt64(dt.Rows[i]["IDRELATIONSHIPROLE"]);
                    // Same reload per row as the primary variant; a failed load leaves the
                    // remaining entries null.
                    rol2.BoolCheck(rol2.Load(IdRoleship));
                    GetRelationShipInfo relshpinfo = new GetRelationShipInfo();
                    relshpinfo.IdRelationShipRole = IdRoleship;
                    relshpinfo.Id0 = rol2.Id0;
                    relshpinfo.Id1 = rol2.Id1;
                    relshpinfo.IdRoleType = rol2.IdRoleType;
                    relshpinfo.ValidFrom = rol2.ValidFrom;
                    relshpinfo.ValidTo = rol2.ValidTo;
                    relshpinfo.NumberValue1 = rol2.NumberValue1;
                    res.GetRelationShips[i] = relshpinfo;
                }
                res.Failed = false;
            }
            catch (Exception exception)
            {
                res.Failed = true;
                res.ErrorText = exception.Message;
            }
            return res;
        }
        #endregion Related Objects
	}
}
