using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pager that snaps to one page at a time; the pages are the active children of content. Every scroll
/// reports the page it lands on through onPageChange (a null page when there is none). It is a Selectable, so
/// controller navigation and focus can land on it.
/// </summary>
public class GameEngineSnapScrollView : Selectable
{
	public Transform content;

	public event Action<int, Transform> onPageChange;

	readonly List<Transform> pages = new List<Transform>();
	int page = -1;

	/// <summary>
	/// Takes the current children of content as the pages (after children were added or removed).
	/// </summary>
	public void RebuildContent()
	{
		pages.Clear();
		foreach (Transform child in content) {
			if (child.gameObject.activeSelf) {
				pages.Add(child);
			}
		}
	}

	/// <summary>
	/// Snaps to the page (clamped to the pages there are) and reports it. Nothing is drawn here, so animated
	/// scrolls end at once.
	/// </summary>
	public void ScrollTo(int pageIndex, bool animated)
	{
		page = pages.Count == 0 ? -1 : Mathf.Clamp(pageIndex, 0, pages.Count - 1);
		if (onPageChange != null) {
			onPageChange(page, page < 0 ? null : pages[page]);
		}
	}

	public void ScrollToNode(Transform node, bool animated)
	{
		int index = pages.IndexOf(node);
		if (index >= 0) {
			ScrollTo(index, animated);
		}
	}

	/// <summary>
	/// Scrolls to the node's page unless it is the page shown already (centered only changes where it lands on
	/// screen).
	/// </summary>
	public void EnsureVisible(Transform node, bool animated, bool centered)
	{
		int index = pages.IndexOf(node);
		if (index >= 0 && index != page) {
			ScrollTo(index, animated);
		}
	}

	/// <summary>
	/// A swipe to the next page (the player's gesture).
	/// </summary>
	public void NextPage()
	{
		ScrollTo(page + 1, true);
	}

	/// <summary>
	/// A swipe to the previous page (the player's gesture).
	/// </summary>
	public void PreviousPage()
	{
		ScrollTo(Mathf.Max(page - 1, 0), true);
	}
}
