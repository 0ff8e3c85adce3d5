/// <summary>How a LoginManager login ended; a login that went online carries the identity it got.</summary>
public class LoginResult {
	public enum Code {
		Online,
		Failed,
		NoConnection,
		OfflineMode,
		Mock,
		ShowDevLogin
	}

	/// <summary>
	/// These shared instances have null cinta and clide and are reused for each such outcome. A
	/// result made with the constructor can carry the same code, so testing code rather than
	/// reference covers both.
	/// </summary>
	public static readonly LoginResult NoConnection = new LoginResult(Code.NoConnection, null, null);
	public static readonly LoginResult OfflineMode = new LoginResult(Code.OfflineMode, null, null);
	public static readonly LoginResult Mock = new LoginResult(Code.Mock, null, null);
	public static readonly LoginResult ShowDevLogin = new LoginResult(Code.ShowDevLogin, null, null);

	public readonly Code code;
	public readonly string cinta;
	public readonly string clide;

	public LoginResult(Code code, string cinta, string clide) {
		this.code = code;
		this.cinta = cinta;
		this.clide = clide;
	}

	/// <summary>
	/// The text holds code and clide only; cinta is left out.
	/// </summary>
	public override string ToString() {
		return string.Format("LoginResult {0} clide: {1}", code, clide);
	}
}
