/*
 * Base for schema elements, holding an optional comment, a deprecation flag and an overridable
 * sort hook.
 */
using System.ComponentModel;

namespace valvivex {
	public abstract class SchemaElement {
		[DefaultValue(null)]
		public string comment;
		[DefaultValue(false)]
		public bool deprecated;

		protected SchemaElement() {
			
		}

        public virtual void Sort()
        {
        }
	}
}
