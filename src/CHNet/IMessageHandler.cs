/// <summary>
/// Base of the per-menu handlers of the lobby. The two handler families override different names for
/// the same slots; each default forwards to its twin so either override runs.
/// </summary>
public abstract class IMessageHandler
{
	protected IMessageHandler()
	{
		NetworkHub = new NetworkHub();
	}

	protected NetworkHub NetworkHub { get; private set; }

	internal NetworkHub Hub
	{
		get
		{
			return NetworkHub;
		}
	}

	protected abstract SettingsStore CurrentSettings { get; }

	protected SettingsStore GetReader()
	{
		return CurrentSettings;
	}

	protected SettingsStore GetPacket()
	{
		return CurrentSettings;
	}

	public void Attach()
	{
		RegisterHandlers();
	}

	protected virtual void RegisterHandlers()
	{
	}

	public virtual void Initialize()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnExit()
	{
	}

	/// <summary>
	/// Called when this client becomes the host: the menu shows its host controls.
	/// </summary>
	public virtual void OnLeave()
	{
		ShowHostMenu();
	}

	public virtual void ShowHostMenu()
	{
	}

	public virtual void OnPlayerReady(MenuEventArgs args)
	{
		OnMenuEvent(args);
	}

	public virtual void OnMenuEvent(MenuEventArgs args)
	{
	}

	public virtual bool HandleAction(MenuAction action)
	{
		return HandleMenuAction(action);
	}

	public virtual bool HandleMenuAction(MenuAction action)
	{
		return false;
	}

	public virtual void OnPlayerQuit(int playerIndex)
	{
		OnPlayerDisconnected(playerIndex);
	}

	public virtual void OnPlayerDisconnected(int playerIndex)
	{
	}

	protected static T FindObjectOfType<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}
}
