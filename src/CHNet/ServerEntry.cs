using System.Net;

/// <summary>
/// One server found by the server browser, as its discovery answer describes it.
/// </summary>
public class ServerEntry
{
	public string ʾʴʸʻʻʻʾʼʺʾʽ;

	public GameMode ʲʺʸʼʴʾʺʴʵʻʶ;

	public int ʺʵʾˁʺʶʲʴʸʳʳ;

	public int ʺʲˀʺʳʹˀʶʾʻʽ;

	public int ʻʶʷʲʻʻʶʵʽʴˀ;

	public int ʽʹʹʷʴˁˀˀʳʻˀ;

	public bool ˁʻʻʵʳʺʼʾʼʸʼ;

	public bool ʼʹʶʺʸʸʹʻʵʴʺ;

	public IPEndPoint ʶʾʿʶʻʶʼʻʽʿʿ;
}
