/*
 * Maps one NAME row holding a single name text. SetName links it to an object and a language
 * through an OBJECTNAME row, reusing the object's existing name row when one is found.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A name text, joined to its object by baseObjectName.
    /// </summary>
    [Table("NAME", "IDNAME")]
    public class baseName : baseObject
    {
        private string mName;

        public baseName(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public string Name
        {
            get { return mName; }
            set { mIsChanged = mIsChanged || value != mName; mName = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "NAME";
        }
    }
}
