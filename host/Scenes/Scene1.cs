// Scene 1, the app's root objects (kept with DontDestroyOnLoad by their own code). Each part is added by the part file
// of the helper that owns it (Scene1.Core.cs, Scene1.Data.cs, Scene1.Cloud.cs, ...), in this order.
namespace Host
{
	public static partial class Scene1
	{
		public static void Build()
		{
			AddCore();
			AddData();
			AddCloud();
			AddSocial();
			AddServices();
			AddGuidance();
		}

		static partial void AddCore();
		static partial void AddData();
		static partial void AddCloud();
		static partial void AddSocial();
		static partial void AddServices();
		static partial void AddGuidance();
	}
}
