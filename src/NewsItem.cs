/*
 * Serializable news entry whose date and url are kept as plain strings.
 */
using System;

[Serializable]
public class NewsItem
{
	public string name;

	public string date;

	public string excerpt;

	public string url;
}
