/*
 * A test model with three string properties that ToString prints, whose Logger, Log and TraceLevel
 * members read and write through a private Processor made in the constructor. Only P1 carries a
 * mapping attribute, which names "P1" and "Text" together with a property-to-property transform
 * type.
 */
using Transparent.Orchestration.Mappings;
using Transparent.Orchestration;
using System.Text;
using System.Diagnostics;


namespace Transparent.Test.Controller {
    public class MappingTestClass : ITransparentModel {

        private Processor _processor = null;

        public MappingTestClass() {
            // The Processor gets this model, a new StringBuilder, false and TraceLevel.Off. The
            // Logger, Log and TraceLevel members below depend on it, so it has to exist before
            // they are used.
            _processor = new Processor(this, new StringBuilder(), false, TraceLevel.Off);
        }

        private string _p1 = null;

        [MappingStringAttribute("APPLY_DEFAULT",
        null, "P1", "Text",
        typeof(Transform_ObjectProperty2ObjectProperty), false)]
        public string P1 {
            get { return _p1; }
            set { _p1 = value; }
        }

        private string _p2 = null;

        /// <summary>
        /// Text is backed by _p2, not by a field named after it.
        /// </summary>
        public string Text {
            get { return _p2; }
            set { _p2 = value; }
        }
       
        private string _p3 = null;

        public string P3 {
            get { return _p3; }
            set { _p3 = value; }
        }

        public override string ToString() {
            // A null field prints as "EMPTY", so a model with only P1 set to "a" prints "a EMPTY
            // EMPTY".
            string p1 = _p1 == null ? "EMPTY" : _p1;
            string p2 = _p2 == null ? "EMPTY" : _p2;
            string p3 = _p3 == null ? "EMPTY" : _p3;
            return string.Format("{0} {1} {2}", p1, p2, p3);
        }

        #region ITransparentModel Members

        public StringBuilder Logger {
            get { return _processor.Logger; }
            set { _processor.Logger = value; }
        }

        public string Log {
            get { return _processor.Log; }
        }

        public TraceLevel TraceLevel {
            get { return _processor.TraceLevel; }
            set { _processor.TraceLevel = value; }
        }

        #endregion
    }
}
