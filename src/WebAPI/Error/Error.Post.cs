/*
 * Reports a client error to the API server with errorMessage, the stack trace captured at
 * construction and the user data. Deserialize accepts any response as success.
 */
namespace WebAPI.Error
{
	public class Post : Base {
		public string stackTrace = string.Empty;

		public Post () : base() {
			// スタックトレースは積んだその場で取らないとダメなのでコンストラクタで取得しておく.
			stackTrace = System.Environment.StackTrace;
		}

		public override void Request() {
			parameters["body"]        = errorMessage;
			parameters["stack_trace"] = stackTrace;
			parameters["user_data"]   = appData.userData;
			BeginRequest(Base.Method.Post, appData.systemData.apiServer + "/api/error");
		}
		protected override bool Deserialize() {
			return true;
		}
	}
}
