/*
 * Sets up a debt to EBITDA covenant and checks it for one period. The ID of each saved record is
 * the link to the next step. The covenant goes into a partner's set with an operator, a boundary
 * and a frequency, a set check gets one covenant check that copies those, and the calculation then
 * runs on two data items. The results are read back from storage and printed, rather than taken
 * from the objects in memory.
 */
using System;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using cz.belletix.isor.Utils;

// A covenant #DEBT# / #EBITDA# below 3 in a partner's covenant set, checked on one period's data.
DBLib db = new DBLib(Environment.GetEnvironmentVariable("COVENANTS_DB") ?? "Server=localhost;Port=3307;User ID=root;Database=covenants");
// The same user and place IDs go to every save and to the calculation.
const long user = 1, place = 1;

Covenant covenant = new Covenant(db, "CZ");
// Appending the tick count gives the covenant a different code on each run.
covenant.Code = "DEBT_EBITDA_" + DateTime.Now.Ticks;
covenant.Name = "Dluh / EBITDA";
covenant.Expression = "#DEBT# / #EBITDA#";
covenant.IsStandardBool = true;
covenant.ValidFrom = DateTime.Now.AddDays(-1);
covenant.ValidTo = Util.MaxDate;
// MinusCheck throws a baseException when Save returns a negative ID, so idCovenant is never
// negative past this line.
long idCovenant = covenant.MinusCheck(covenant.Save(user));

CovenantSetInfo set = new CovenantSetInfo();
set.Name = "Sada partnera 42";
set.IdPartner = 42;
set.StateCode = "INPROCESS";
set.BusinessYearStart = new DateTime(2025, 1, 1);
long idSet = CovenantServices.SaveCovenantSet(db, "CZ", set, user, place).IdSavedObject;

CovenantInSetInfo inSet = CovenantServices.GetCovenantInSet(db, "CZ",
    CovenantServices.AddCovenantToSet(db, idSet, idCovenant, false, user, place).IdSavedObject).CovenantInSet;
inSet.IdOperator = CovenantServices.GetListByCodeCode(db, "LESS", "OPERATOR");
inSet.BoundaryValue = 3;
inSet.IdCheckFrequency = CovenantServices.GetListByCodeCode(db, "CHECKFREQ_QUARTERLY", "CHECKFREQUENCY");
CovenantServices.SaveCovenantInSet(db, inSet, user, place);

CovenantSetCheckInfo setCheck = new CovenantSetCheckInfo();
setCheck.IdCovenantSet = idSet;
long idSetCheck = CovenantServices.SaveCovenantSetCheck(db, "CZ", setCheck, user, place).IdSavedObject;

CovenantCheckInfo check = new CovenantCheckInfo();
check.IdCovenantSetCheck = idSetCheck;
// The check takes over the operator and the boundary 3 of the covenant in the set.
check.IdCovenantInSet = inSet.IdCovenantInSet;
check.IdOperator = inSet.IdOperator;
check.BoundaryValue = inSet.BoundaryValue;
check.IncludeInCalculation = "Y";
long idCheck = CovenantServices.SaveCovenantCheck(db, "CZ", check, user, place).IdSavedObject;

// Debt is given in thousands and EBITDA in units. If the scale multiplies the value, 450 000 / 180
// 000 gives 2.5, which is below the boundary 3.
DataItemValueInfo debt = new DataItemValueInfo { Code = "DEBT", ItemValue = 450, Scale = DataItemScale.SCALE_THOUSAND };
DataItemValueInfo ebitda = new DataItemValueInfo { Code = "EBITDA", ItemValue = 180000, Scale = DataItemScale.SCALE_UNIT };
SaveResult calculated = CovenantServices.CalculateCovenantSetCheck(db, idSetCheck, new[] { debt, ebitda },
    set.BusinessYearStart, new DateTime(2025, 6, 30), user, place);
Console.WriteLine("CalculateCovenantSetCheck: Failed={0} {1}", calculated.Failed, calculated.ErrorText);

CovenantCheckInfo result = CovenantServices.GetCovenantCheck(db, "CZ", idCheck).CovenantCheck;
Console.WriteLine("GetCovenantCheck: EvaluatedValue={0} BoundaryValue={1} EvaluatedValueDiff={2} Fulfils={3} FulfilsInFrequency={4}",
    result.EvaluatedValue, result.BoundaryValue, result.EvaluatedValueDiff, result.Fulfils, result.FulfilsInFrequency);
CovenantSetCheckInfo setResult = CovenantServices.GetCovenantSetCheck(db, "CZ", idSetCheck).CovenantSetCheck;
Console.WriteLine("GetCovenantSetCheck: Fulfils={0} FulfilsInFrequency={1} StateCode={2} StateName={3}",
    setResult.Fulfils, setResult.FulfilsInFrequency, setResult.StateCode, setResult.StateName);
