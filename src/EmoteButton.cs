/*
 * Serializable emote-menu button data; Emotes.AddButton sets index to the button's array position.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class EmoteButton
{
	internal int index;

	public Image im;

	public EventTrigger trigger;

	public Sprite icon;

	public SLayout sl;
}
