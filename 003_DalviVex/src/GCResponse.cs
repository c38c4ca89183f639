using LitJson;

namespace DalviVex
{
	/// <summary>
	/// A user service reply: {"code":&lt;GCRetCode&gt;,"msg":&lt;text&gt;,"data":{...}} followed by the
	/// server's terminating NUL. "data" is present only on replies that carry values.
	/// </summary>
	internal class GCResponse
	{
		public GCRetCode ResponseCode { get; private set; }
		public string ResponseMessage { get; private set; }

		public bool IsOk
		{
			get { return ResponseCode == GCRetCode.OK; }
		}

		public bool IsError
		{
			get { return ResponseCode != GCRetCode.OK; }
		}

		/// <summary>
		/// Cuts the terminating NUL from reply, reads the code and message and hands out the
		/// "data" object (null when absent). Returns null when the reply is not such an object.
		/// </summary>
		public GCResponse Parse(ref string reply, out JsonData jData)
		{
			jData = null;
			if (reply == null)
				return null;

			reply = reply.TrimEnd('\0');
			JsonData root;
			try
			{
				root = JsonMapper.ToObject(reply);
			}
			catch (JsonException)
			{
				return null;
			}
			if (root == null || !root.IsObject || !root.ContainsKey("code") || !root["code"].IsInt || !root.ContainsKey("msg"))
				return null;

			ResponseCode = (GCRetCode)(int)root["code"];
			ResponseMessage = root["msg"].ToString();
			if (root.ContainsKey("data"))
				jData = root["data"];
			return this;
		}
	}
}
