/*
 * Base for databases that register themselves in a ValvivexRoot under their runtime type.
 */
namespace valvivex {
	public abstract partial class ValvivexDatabase : ValvivexItem {
		
		/// <summary>
		/// The base constructor calls SetRoot, which dispatches to the override below, so each new
		/// database is already registered in this fresh root.
		/// </summary>
		public ValvivexDatabase () : base(new ValvivexRoot()) {}
        
        public void RegisterToRoot(ValvivexRoot root, bool canReplaceDupDb = true) {
			if(root != null) {
				// Registering first with the chosen replace rule lets the SetRoot call below pass
				// when it runs, because SetRoot re-registers without replacing and the same
				// instance is accepted.
				root.Register(this, canReplaceDupDb);
				if(_root != root)
					SetRoot(root);
            }
		}

		public override ValvivexItem SetRoot(ValvivexRoot root) {
			if(root != null) {
                base.SetRoot(root);
                root.Register(this, false);
			}
			return this;
		}

        public virtual string GetVersion() {
            return null;
        }

        public virtual void SetVersion(string ver) {
            
        }
	}

    
}
