/// <summary>
/// Marks library songs as available online and streams the library to the online lobby.
/// UpdateAvailability resumes scanning at scanOffset, setting each entry's flag from the checker
/// until its per-call limit, then recounts flags into static fields; ResetScan restarts at zero.
/// BeginSync starts a send pass that ContinueSync advances one batch per call.
/// </summary>
public class SongAvailabilityManager
{
	public void UpdateAvailability()
	{
		this.settingsStore.ʿˀʸʵʾʻʺʵʳʵʺ<AvailabilityChecker>(this.availabilityChecker);
		int scanned = 0;
		this.availabilityChecker.ʶˁʲʺˀˀʻʾʾʾʵ();
		for (int i = this.scanOffset; i < SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ; i++)
		{
			SongLibrary.ʽˀʼʿʺʿˀʴʼʿʻ[i].isAvailableOnline = this.availabilityChecker.ʳʺˀʼʸʽˁʶˀʹʿ();
			// Stops once the checker's limit is hit; a limit of zero never matches after the
			// increment, so the scan runs to the end.
			if (++scanned == this.availabilityChecker.ʶʳˁʼʷʺʿʽʶʶʾ)
			{
				break;
			}
		}
		this.scanOffset += scanned;
		SongAvailabilityManager.LastScanOffset = this.scanOffset;
		SongAvailabilityManager.OnlineAvailableCount = 0;
		// Recounts the whole library, not just this call's range.
		foreach (SongEntry songEntry in SongLibrary.ʽˀʼʿʺʿˀʴʼʿʻ)
		{
			if (songEntry.isAvailableOnline)
			{
				SongAvailabilityManager.OnlineAvailableCount++;
			}
		}
	}

	public void ResetScan()
	{
		this.scanOffset = 0;
		SongLibrary.ʼʽʻʾʶʿʴʷʶʵʼ(false);
	}

	public void BeginSync()
	{
		this.isSyncing = true;
		this.sentOffset = 0;
		CHNetChatBox.AppendChatMessage("beginsongsync", "8EDC4F", true);
	}

	public SongAvailabilityManager(SettingsStore settings)
	{
		this.settingsStore = settings;
	}

	public void SendHashRequest()
	{
		OnlineLobby.Instance.ˀˁʲʼʽʽʸʺʾʹʺ(new HashRequest
		{
			ʷʺʻʷʻʹʴʷʵʾʴ = SongAvailabilityManager.CurrentHash,
			ʿʳʶʹʴʼʿʿˁʾʷ = SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ
		}, DeliveryMode.ReliableOrdered, 0);
	}

	public void ContinueSync()
	{
		if (!this.isSyncing)
		{
			return;
		}
		this.SendNextBatch();
	}

	public void SendNextBatch()
	{
		if (this.sentOffset < SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ)
		{
			// At most 50 per batch, so the byte count fits; e.g. 120 songs with 100 sent gives 20.
			int batchSize = ((SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ - this.sentOffset > 50) ? 50 : (SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ - this.sentOffset));
			this.pageBatch.ʳˁʸʴʹʾʺʸʴʸʹ = (byte) batchSize;
			this.pageBatch.ʷʲʶʶˁˁˀʳʸʺʺ = SongLibrary.ʵʴʵʻˀʵʶˁʲˁʶ(this.sentOffset, batchSize);
			this.sentOffset += batchSize;
			OnlineLobby.Instance.ˀˁʲʼʽʽʸʺʾʹʺ(this.pageBatch, DeliveryMode.ReliableOrdered, 1);
		}
		// Clears the flag so further ContinueSync calls send nothing.
		if (this.sentOffset == SongLibrary.ʶʺʻʺʴʵˀˁʲʵʲ)
		{
			this.isSyncing = false;
		}
	}

	public static SongHash CurrentHash;

	public static int OnlineAvailableCount;

	public static int LastScanOffset;

	private AvailabilityChecker availabilityChecker = new AvailabilityChecker();

	private PageBatch pageBatch = new PageBatch();

	private int sentOffset;

	private int scanOffset;

	private bool isSyncing;

	private SettingsStore settingsStore;
}
