/*
 * Holds a notification's text, image and parameter list and serializes them under numbered keys.
 * ReadKey fills the fields for keys 2, 3 and 4, and Write leaves out empty strings and a null
 * parameter array.
 */
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.config {
	public class NotificationAction : ValvivexItem {
		[DefaultValue("")]
		public string text = string.Empty;

		[DefaultValue("")]
		public string image = string.Empty;

		public NotificationParameter[] parameters = new NotificationParameter[] {};

		public NotificationAction() {
		}
		
		public NotificationAction(ValvivexRoot root) : base(root) {
		}
		
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 2: {
					text = _input.ReadString(); 
					break;
				}
				case 3: {
					image = _input.ReadString(); 
					break;
				}
				case 4: {
					
					parameters = (NotificationParameter[]) _input.ReadObjects(typeof(NotificationParameter)); 
					break;
				}
				
				default: {
					// Unknown keys are skipped, so input with extra fields still loads the known
					// ones.
					_input.Skip();                
					break;
				}
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (!string.IsNullOrEmpty(text)) _output.Write(2, text);
			if (!string.IsNullOrEmpty(image)) _output.Write(3, image);
			if (parameters != null) _output.Write(4, parameters);
		}
	}
}
