/*
 * Pairs a display name with a predicate that decides whether a SongEntry passes, exposing both
 * read-only.
 */
using System;
using UnityEngine;

//A named filter over songs
public class SongFilter
{
	public SongFilter (Func<SongEntry, bool> func, string name, bool multi)
	{
		this.func = func;
		this.name = name;
        this.multi = multi;
    }

	private Func<SongEntry, bool> func;
	private string name;
	private bool multi;

    public string Name
    {
        get { return name;}
    }

    public Func<SongEntry, bool> Predicate
    {
        get { return func; }
    }
}
