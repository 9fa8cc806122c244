/*
 * Supplies a fade material for the note layer: its layer queries report FadeTarget.All or
 * FadeTarget.Notes, and its Layout is Notes. The Refresh, Prune and Collect overrides each rebuild
 * the inherited renderers list from child SpriteRenderers. Each then filters that list by one tag
 * and by whether the renderer's shared material appears in supportedMaterials. Some overrides keep
 * only tagged renderers with a supported material, while others drop just those and keep
 * everything else. The list is cleared first every time, so each call replaces the result of the
 * one before.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

internal class NoteFadeMaterial : TrackFadeMaterials
{
	/// <summary>
	/// Of the nine layer queries, the ones naming notes return Notes and the rest return All.
	/// </summary>
	[SpecialName]
	public override FadeTarget GetDefaultLayers()
	{
		return FadeTarget.All;
	}

	[SpecialName]
	public override FadeTarget GetAllHighlightLayers()
	{
		return FadeTarget.All;
	}

	[SpecialName]
	public override FadeTarget GetNoteLayers()
	{
		return FadeTarget.Notes;
	}

	[SpecialName]
	public override FadeTarget GetAllTargetLayers()
	{
		return FadeTarget.All;
	}

	[SpecialName]
	public override FadeTarget GetFadeableLayers()
	{
		return FadeTarget.All;
	}

	[SpecialName]
	public override FadeTarget GetNoteOnlyLayers()
	{
		return FadeTarget.Notes;
	}

	[SpecialName]
	public override FadeTarget GetSetlistLayers()
	{
		return FadeTarget.All;
	}

	[SpecialName]
	public override FadeTarget GetNotesLayer()
	{
		return FadeTarget.Notes;
	}

	[SpecialName]
	public override FadeTarget GetAllSetLayers()
	{
		return FadeTarget.All;
	}

	protected override void RefreshFailedLoadSprites()
	{
		renderers.Clear();
		// Passing false leaves renderers on inactive children out of the list, unlike the variants
		// that pass true.
		GetComponentsInChildren<SpriteRenderer>(false, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			// The flag starts false, so a renderer survives only if its tag matches and its
			// material is found in supportedMaterials; every other renderer is removed.
			bool flag = false;
			if (spriteRenderer.CompareTag("Failed to load Compute Shader, falling back to cpu."))
			{
				Material[] array = supportedMaterials;
				for (int j = 0; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				// Stepping i back after RemoveAt makes the loop revisit the slot that the next
				// renderer shifted into. Without it, each renderer following a removed one would
				// skip the check.
				i--;
			}
		}
	}

	protected override void RefreshUnlabelledSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = false;
			if (spriteRenderer.CompareTag(" - "))
			{
				Material[] array = supportedMaterials;
				// The search starts at index 1, so a renderer whose only match is
				// supportedMaterials[0] counts as unsupported and is dropped.
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshControllerPollRateSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = false;
			if (spriteRenderer.CompareTag("Controller Poll Rate"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshSaveSetlistSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			// This is the inverted filter: the flag starts true and becomes false only for a
			// renderer with this tag whose material is in supportedMaterials from index 1 on.
			// Those renderers are removed, and every other renderer, untagged ones included, is
			// kept. For example, with supportedMaterials {A, B}, a tagged renderer using B is
			// removed, while one using A, or an untagged one, stays.
			bool flag = true;
			if (spriteRenderer.CompareTag("Save Setlist"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = false;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshKeysSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = true;
			if (spriteRenderer.CompareTag("keys"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = false;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshSetlistSongCountSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = true;
			if (spriteRenderer.CompareTag("setlistSongCountPlural"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = false;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void PruneUnsupportedRenderers()
	{
		renderers.Clear();
		// Passing false leaves renderers on inactive children out of the list entirely, so they
		// are neither kept by this filter nor checked.
		GetComponentsInChildren<SpriteRenderer>(false, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = true;
			if (spriteRenderer.CompareTag("Pause on Focus Lost"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = false;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void CollectFadeableRenderers()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool isSupported = false;
			if (spriteRenderer.CompareTag("NoteLayerFadeable"))
			{
				// The foreach checks every entry of supportedMaterials, index 0 included, unlike
				// the loops that start at 1.
				foreach (Material material in supportedMaterials)
				{
					if (sharedMaterial == material)
					{
						isSupported = true;
						break;
					}
				}
			}
			if (!isSupported)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Reports Notes, matching the note-only layer queries.
	/// </summary>
	public override FadeTarget Layout
	{
		get
		{
			return FadeTarget.Notes;
		}
	}

	protected override void PruneInstrumentRenderers()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = false;
			// Applies the same keep-only-if-supported rule as CollectFadeableRenderers, here to
			// renderers with this tag.
			if (spriteRenderer.CompareTag("Create Profile"))
			{
				foreach (Material material in supportedMaterials)
				{
					if (sharedMaterial == material)
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshAllOpensSprites()
	{
		renderers.Clear();
		// Combines the inverted filter with inactive children excluded: active renderers with this
		// tag whose material matches from index 1 are removed.
		GetComponentsInChildren<SpriteRenderer>(false, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = true;
			if (spriteRenderer.CompareTag("All Opens"))
			{
				Material[] array = supportedMaterials;
				for (int j = 1; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = false;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void RefreshOffsetSprites()
	{
		renderers.Clear();
		GetComponentsInChildren<SpriteRenderer>(true, renderers);
		for (int i = 0; i < renderers.Count; i++)
		{
			SpriteRenderer spriteRenderer = renderers[i];
			Material sharedMaterial = spriteRenderer.sharedMaterial;
			bool flag = false;
			if (spriteRenderer.CompareTag("offset"))
			{
				Material[] array = supportedMaterials;
				// This search starts at index 0, so every supported material counts, as in
				// RefreshFailedLoadSprites.
				for (int j = 0; j < array.Length; j++)
				{
					if (sharedMaterial == array[j])
					{
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				renderers.RemoveAt(i);
				i--;
			}
		}
	}
}
