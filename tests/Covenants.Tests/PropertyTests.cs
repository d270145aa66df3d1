/*
 * Exercises the language, object-name, property and property-value services of CovenantServices
 * against the shared test database. Each test makes fresh codes and IDs through TestDb.Code and
 * Unique, so rows left by earlier runs or by other tests do not clash with the ones asserted on.
 * NewLanguage and NewProperty build a record valid from yesterday to the maximum date and save it,
 * returning its ID through Ok, which fails the test on any error. The tests then read records
 * back, check the duplicate-code and system-record error texts, end records and confirm that lists
 * hide ended records unless asked to include them.
 */
using System;
using System.Linq;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using Xunit;
using static Covenants.Tests.TestDb;

namespace Covenants.Tests
{
    public class PropertyTests
    {
        private readonly DBLib DB = Open();

        /// <summary>
        /// Saves a new language whose name and self-name are built from the code and returns its
        /// new ID; ValidFrom one day back and ValidTo at the maximum date make it current, which
        /// the list read with false in Languages_SaveGetListAndEnd relies on.
        /// </summary>
        private long NewLanguage(string code, bool isSystem)
        {
            LanguageInfo language = new LanguageInfo();
            language.Code = code;
            language.Name = "Jazyk " + code;
            language.SelfName = "Vlastní " + code;
            language.IsSystem = isSystem;
            language.ValidFrom = DateTime.Now.AddDays(-1);
            language.ValidTo = cz.belletix.isor.Utils.Util.MaxDate;
            return Ok(CovenantServices.SaveLanguage(DB, "CZ", language, 1, 2));
        }

        /// <summary>
        /// Same pattern for a property: the dataType letter decides which value type
        /// AddPropertyValue accepts for it, and isSystem lets a test create a record that
        /// EndProperty must refuse.
        /// </summary>
        private long NewProperty(string code, string dataType, bool isSystem = false)
        {
            PropertyInfo property = new PropertyInfo();
            property.Code = code;
            property.Name = "Vlastnost " + code;
            property.DataType = dataType;
            property.IsSystem = isSystem;
            property.ValidFrom = DateTime.Now.AddDays(-1);
            property.ValidTo = cz.belletix.isor.Utils.Util.MaxDate;
            return Ok(CovenantServices.SaveProperty(DB, "CZ", property, 1, 2));
        }

        [Fact]
        public void Languages_SaveGetListAndEnd()
        {
            string code = Code("L");
            long id = NewLanguage(code, false);
            // ID 1 is the system Czech language already in the database; it is also the record
            // that EndLanguage must refuse at the end of this test.
            GetLanguageResult cz = CovenantServices.GetLanguage(DB, "CZ", 1);
            Assert.Equal(("CZ", "Czech", "Čeština", true), (cz.Language.Code, cz.Language.Name, cz.Language.SelfName, cz.Language.IsSystem));
            LanguageInfo saved = CovenantServices.GetLanguage(DB, "CZ", id).Language;
            Assert.Equal((code, "Jazyk " + code, "Vlastní " + code, false), (saved.Code, saved.Name, saved.SelfName, saved.IsSystem));
            saved.SelfName = "Jiný " + code;
            // Saving an object that already has an ID updates it in place and returns the same ID
            // instead of inserting a copy.
            Assert.Equal(id, Ok(CovenantServices.SaveLanguage(DB, "CZ", saved, 1, 2)));
            Assert.Equal("Jiný " + code, CovenantServices.GetLanguage(DB, "CZ", id).Language.SelfName);
            // A fresh object that reuses an existing code is rejected with the duplicate-code
            // error text; the code alone triggers this, as no other field is set.
            LanguageInfo duplicate = new LanguageInfo();
            duplicate.Code = code;
            Assert.Equal("Jazyk s tímto kódem již existuje.", CovenantServices.SaveLanguage(DB, "CZ", duplicate, 1, 2).ErrorText);

            Assert.Contains(id, Ids(CovenantServices.GetLanguages(DB, "CZ", false), "IDLANGUAGE"));
            // Ending a language drops it from the list read with false but keeps it in the list
            // read with true, so the flag chooses whether ended records are included.
            Ok(CovenantServices.EndLanguage(DB, id, 1, 2));
            Assert.DoesNotContain(id, Ids(CovenantServices.GetLanguages(DB, "CZ", false), "IDLANGUAGE"));
            Assert.Contains(id, Ids(CovenantServices.GetLanguages(DB, "CZ", true), "IDLANGUAGE"));
            Assert.Equal("Jazyk není možné smazat, je systémový", CovenantServices.EndLanguage(DB, 1, 1, 2).ErrorText);
        }

        [Fact]
        public void ObjectNames_PerLanguage()
        {
            string en = Code("E");
            NewLanguage(en, false);
            long idSet = NewSet(DB, Unique(), "INPROCESS", null, null);
            Ok(CovenantServices.SaveObjectName(DB, "CZ", idSet, "Sada ukazatelů", 1, 2));
            Ok(CovenantServices.SaveObjectName(DB, en, idSet, "Covenant set", 1, 2));
            // A second name in the same language replaces the first: both reading it back and
            // listing it give only the later text.
            Ok(CovenantServices.SaveObjectName(DB, en, idSet, "Set of covenants", 1, 2));
            Assert.Equal("Sada ukazatelů", CovenantServices.GetObjectName(DB, "CZ", idSet));
            Assert.Equal("Set of covenants", CovenantServices.GetObjectName(DB, en, idSet));
            // An ID that has no name yields an empty string.
            Assert.Equal("", CovenantServices.GetObjectName(DB, "CZ", Unique()));
            // Passing CZ leaves out the CZ name, so only the row for the en language comes back.
            var names = Rows(CovenantServices.GetObjectNamesInLanguages(DB, idSet, new[] { "CZ" }));
            Assert.Equal(new[] { "Set of covenants" }, names.Select(r => r["NAME"].ToString()));
        }

        [Fact]
        public void Properties_SaveGetListAndEnd()
        {
            string code = Code("P");
            long id = NewProperty(code, "S");
            // GetIdProperty resolves the code back to the same ID that SaveProperty returned.
            Assert.Equal(id, CovenantServices.GetIdProperty(DB, code));
            GetPropertyResult got = CovenantServices.GetProperty(DB, "CZ", id);
            Assert.Equal((code, "Vlastnost " + code, "S", false), (got.Property.Code, got.Property.Name, got.Property.DataType, got.Property.IsSystem));
            PropertyInfo duplicate = new PropertyInfo();
            duplicate.Code = code;
            Assert.Equal("Vlastnost s tímto kódem již existuje.", CovenantServices.SaveProperty(DB, "CZ", duplicate, 1, 2).ErrorText);

            Ok(CovenantServices.EndProperty(DB, id, 1, 2));
            Assert.DoesNotContain(id, Ids(CovenantServices.GetProperties(DB, "CZ", false), "IDPROPERTY"));
            Assert.Contains(id, Ids(CovenantServices.GetProperties(DB, "CZ", true), "IDPROPERTY"));
            // A system property is created just for this check, because ending it must fail with
            // the system-record error text.
            Assert.Equal("Vlastnost není možné smazat, je systémová", CovenantServices.EndProperty(DB, NewProperty(Code("P"), "S", true), 1, 2).ErrorText);
        }

        [Fact]
        public void PropertyValues_OfEachType_AddReplaceAndRemove()
        {
            long idSet = NewSet(DB, Unique(), "INPROCESS", null, null);
            long idOther = Unique();
            string s = Code("S"), t = Code("T"), n = Code("N"), l = Code("L"), d = Code("D"), b = Code("B"), x = Code("X");
            // One property per data type letter; X is saved like the others, but no value type
            // stands behind it, which the AddPropertyValue call for x below checks.
            foreach (var (code, type) in new[] { (s, "S"), (t, "T"), (n, "N"), (l, "L"), (d, "D"), (b, "B"), (x, "X") })
                NewProperty(code, type);

            Ok(CovenantServices.AddPropertyValue(DB, idSet, s, "první", 2, 1));
            // A second value for the same string property replaces the first: reading s later
            // returns this one, and the set lists six rows, not seven.
            Ok(CovenantServices.AddPropertyValue(DB, idSet, s, "druhá", 2, 1));
            Ok(CovenantServices.AddPropertyValue(DB, idSet, t, "dlouhý text", 2, 1));
            Ok(CovenantServices.AddPropertyValue(DB, idSet, n, 12.75m, 2, 1));
            Ok(CovenantServices.AddPropertyValue(DB, idSet, l, 121L, 2, 1));
            Ok(CovenantServices.AddPropertyValue(DB, idSet, d, new DateTime(2025, 3, 4), 2, 1));
            Ok(CovenantServices.AddPropertyValue(DB, idSet, b, new byte[] { 1, 2, 3 }, 2, 1));
            // A value on a second object ID, passed as an int, so GetObjectsPropertyValues has
            // another object to count.
            Ok(CovenantServices.AddPropertyValue(DB, idOther, n, 7, 2, 1));
            Assert.Equal("Typ vlastnosti X není definován", CovenantServices.AddPropertyValue(DB, idSet, x, "?", 2, 1).ErrorText);

            Assert.Equal("druhá", CovenantServices.GetPropertyStringValue(DB, idSet, s, "CZ"));
            Assert.Equal("dlouhý text", CovenantServices.GetPropertyTextValue(DB, idSet, t, "CZ"));
            Assert.Equal(12.75m, CovenantServices.GetPropertyNumberValue(DB, idSet, n, "CZ"));
            // The same number property read as an external ID gives 13 for 12.75, so the value is
            // rounded rather than truncated to 12.
            Assert.Equal(13, CovenantServices.GetPropertyExternalIdValue(DB, idSet, n, "CZ"));
            Assert.Equal(121, CovenantServices.GetPropertyIdList(DB, idSet, l, "CZ"));
            Assert.Equal(new DateTime(2025, 3, 4), CovenantServices.GetPropertyDateTimeValue(DB, idSet, d, "CZ"));
            Assert.Equal(new byte[] { 1, 2, 3 }, CovenantServices.GetPropertyBlobValue(DB, idSet, b, "CZ"));
            // Six rows for the set: the two string adds leave one row, plus one each for t, n, l,
            // d and b, while the failed add for x stores nothing.
            Assert.Equal(6, Rows(CovenantServices.GetCovenantSetPropertyValues(DB, "CZ", idSet)).Length);
            // Seven rows: the set's six plus the one value on idOther.
            Assert.Equal(7, Rows(CovenantServices.GetObjectsPropertyValues(DB, new[] { idSet, idOther })).Length);

            long missing = Unique();
            // An object with no values gives a fixed sentinel per type: MinValue for the date,
            // decimal and both long reads, an empty string for both text reads, and null for the
            // blob.
            Assert.Equal((DateTime.MinValue, decimal.MinValue, long.MinValue, long.MinValue, "", "", (byte[])null),
                (CovenantServices.GetPropertyDateTimeValue(DB, missing, d, "CZ"), CovenantServices.GetPropertyNumberValue(DB, missing, n, "CZ"),
                 CovenantServices.GetPropertyExternalIdValue(DB, missing, n, "CZ"), CovenantServices.GetPropertyIdList(DB, missing, l, "CZ"),
                 CovenantServices.GetPropertyStringValue(DB, missing, s, "CZ"), CovenantServices.GetPropertyTextValue(DB, missing, t, "CZ"),
                 CovenantServices.GetPropertyBlobValue(DB, missing, b, "CZ")));

            // Here Ok returns the count of removed values, not a saved ID: more than zero the
            // first time and zero once nothing is left to remove.
            Assert.True(Ok(CovenantServices.RemovePropertyValue(DB, idSet, s, 2, 1)) > 0);
            Assert.Equal("", CovenantServices.GetPropertyStringValue(DB, idSet, s, "CZ"));
            Assert.Equal(0, Ok(CovenantServices.RemovePropertyValue(DB, idSet, s, 2, 1)));
            // Adding after a removal works again, and the new value becomes the one read back.
            Ok(CovenantServices.AddPropertyValue(DB, idSet, s, "třetí", 2, 1));
            Assert.Equal("třetí", CovenantServices.GetPropertyStringValue(DB, idSet, s, "CZ"));
        }

        [Fact]
        public void AllowedProperties_AddListAndEnd()
        {
            string code = Code("A");
            long idProperty = NewProperty(code, "S");
            long idObject = Unique();
            // AddAllowedProperty takes the property code rather than its ID and returns a plain
            // number instead of a SaveResult, so it is checked directly and not through Ok.
            Assert.True(CovenantServices.AddAllowedProperty(DB, code, idObject, 1, 2) > 0);
            Assert.Equal(new[] { idProperty }, Ids(CovenantServices.GetAllowedProperties(DB, "CZ", idObject), "IDPROPERTY"));
            CovenantServices.EndAllowedProperty(DB, code, idObject, 1, 2);
            // After ending, the object has no allowed properties left, since only one was linked.
            Assert.Empty(Rows(CovenantServices.GetAllowedProperties(DB, "CZ", idObject)));
        }
    }
}
