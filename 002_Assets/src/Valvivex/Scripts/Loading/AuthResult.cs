/// <summary>How an Authenticator.Login ended: the identity (clide) and the device's cinta when it went through.</summary>
public class AuthResult {
	public enum Code {
		Ok,
		Failed
	}

	public readonly Code code;
	public readonly string cinta;
	public readonly string clide;

	public AuthResult(Code code, string cinta, string clide) {
		this.code = code;
		this.cinta = cinta;
		this.clide = clide;
	}

	public override string ToString() {
		return string.Format("AuthResult {0} clide: {1}", code, clide);
	}
}
