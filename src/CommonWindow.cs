using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A popup window. Show opens it above its parent window (or at a given sorting order), Hide
/// closes it; onOpen runs once its open tween has played, onClose when it is hidden. A window
/// starts closed unless something marks it open (isOpen = true shows it).
/// </summary>
public class CommonWindow : MonoBehaviour
{
	/// <summary>How far above its parent window a window is drawn.</summary>
	public const int PARENT_SORTING_OFFSET = 10;

	public UIPanel panel;
	public TweenScale tweenScale;

	public Action<CommonWindow> onOpen = null;
	public Action<CommonWindow> onClose = null;

	private bool open = false;

	public bool isOpen {
		get { return open; }
		set {
			open = value;
			gameObject.SetActive(value);
		}
	}

	void Awake()
	{
		if (!open) {
			gameObject.SetActive(false);
		}
	}

	public void Show(CommonWindow parent = null)
	{
		if (parent != null) {
			ForceSetSortingOrder(parent.panel.sortingOrder + PARENT_SORTING_OFFSET);
		}
		Open();
	}

	public void Show(ConstData.RenderSorting sorting)
	{
		ForceSetSortingOrder((int)sorting);
		Open();
	}

	/// <summary>Opens at the given order; maskSortingOrder is where its background mask sits.</summary>
	public void Show(int maskSortingOrder, int sortingOrder)
	{
		ForceSetSortingOrder(sortingOrder);
		Open();
	}

	public void Hide()
	{
		bool wasOpen = open;
		isOpen = false;
		if (wasOpen && onClose != null) {
			onClose(this);
		}
	}

	public void ForceSetSortingOrder(int sortingOrder)
	{
		panel.sortingOrder = sortingOrder;
		panel.depth = sortingOrder;
	}

	private void Open()
	{
		isOpen = true;
		tweenScale.ResetToBeginning();
		tweenScale.PlayForward();
		StartCoroutine(OpenCoroutine());
	}

	private IEnumerator OpenCoroutine()
	{
		yield return new WaitForSeconds(tweenScale.duration);
		if (open && onOpen != null) {
			onOpen(this);
		}
	}
}
