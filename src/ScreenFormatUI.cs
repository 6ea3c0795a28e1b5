/*
 * On Awake, chooses one layout variant per holder from the screen aspect ratio, activating that
 * variant and deactivating the others. Ratios from 4:3 up to 16:9 count as tablet, and ratios from
 * 16:9 up to 7:3 count as wide. Everything else counts as ultra-wide, including ratios below 4:3.
 */
using UnityEngine;

public class ScreenFormatUI : MonoBehaviour
{
	public ObjectsHolder[] objects;

	private void Awake()
	{
		float aspect = (float)Screen.width / Screen.height;
		// For example, 2048x1536 gives 1.333 and is tablet, 1920x1080 gives 1.778 and is wide, and
		// 2340x1080 gives about 2.17, which is still wide.
		if (aspect >= 1.3333334f && aspect < 1.7777778f)
		{
			SetTablet();
			return;
		}
		if (aspect >= 1.7777778f && aspect < 2.3333333f)
		{
			SetWide();
			return;
		}
		SetUltraWide();
	}

	private void SetTablet()
	{
		foreach (ObjectsHolder objectsHolder in objects)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(true);
			}
			if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(false);
			}
			if (objectsHolder.ultraWide != null)
			{
				objectsHolder.ultraWide.SetActive(false);
			}
		}
	}

	private void SetWide()
	{
		foreach (ObjectsHolder objectsHolder in objects)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(false);
			}
			if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(true);
			}
			if (objectsHolder.ultraWide != null)
			{
				objectsHolder.ultraWide.SetActive(false);
			}
		}
	}

	private void SetUltraWide()
	{
		foreach (ObjectsHolder objectsHolder in objects)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(false);
			}
			// A holder without an ultra-wide object falls back to showing its wide object.
			if (objectsHolder.ultraWide != null)
			{
				if (objectsHolder.wide != null)
				{
					objectsHolder.wide.SetActive(false);
				}
				if (objectsHolder.ultraWide != null)
				{
					objectsHolder.ultraWide.SetActive(true);
				}
			}
			else if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(true);
			}
		}
	}
}
