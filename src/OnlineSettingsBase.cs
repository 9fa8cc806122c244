/// <summary>
/// Exposes current settings by fetching them from the shared online lobby instance.
/// </summary>
public abstract class OnlineSettingsBase : IMessageHandler
{
	protected override SettingsStore CurrentSettings
	{
		get
		{
			return OnlineLobby.Instance.ʲʶʷʵʲʵˀʿʶˁʾ();
		}
	}

	protected OnlineSettingsBase()
	{
	}
}
