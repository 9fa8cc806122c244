/*
 * Serializable container holding an array of news entries.
 */
using System;

[Serializable]
public class NewsCollection
{
	public NewsItem[] news;
}
