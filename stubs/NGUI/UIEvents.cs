// Stand-in for the NGUI UI kit: callbacks and input (EventDelegate, UIEventListener, UIInput).
// Text entry is setting UIInput.value (a test or the player does it); a tap on an object with a UIEventListener is a
// call of its public OnClick.
using System.Collections.Generic;
using UnityEngine;

/// A parameterless callback kept in lists (tween finished, input changed), run by Execute.
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	/// Runs every delegate of the list (a copy, so callbacks may change the list).
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}

	/// Replaces the list's contents with this one callback.
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	/// What a tap on this object does.
	public void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}
}

public class UIInput : MonoBehaviour
{
	/// Called for each typed character; returning '\0' rejects it.
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public UILabel label;
	public OnValidate onValidate;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	/// The entered text; a change shows it in the label and runs onChange.
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}
