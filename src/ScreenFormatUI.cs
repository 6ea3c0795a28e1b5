using UnityEngine;

public class ScreenFormatUI : MonoBehaviour
{
	public ObjectsHolder[] objects;

	private void Awake()
	{
		// For example, 1920x1080 gives 1.778, which is wide. From 4:3 up to below 16:9 is tablet,
		// and from 16:9 up to below 2.333 is wide. Everything else, including under 4:3 and
		// portrait, is ultra-wide.
		float num = (float)Screen.width / (float)Screen.height;
		if (num >= 1.3333334f && num < 1.7777778f)
		{
			SetTablet();
			return;
		}
		if (num >= 1.7777778f && num < 2.3333333f)
		{
			SetWide();
			return;
		}
		SetUltraWide();
	}

	private void SetTablet()
	{
		ObjectsHolder[] array = objects;
		foreach (ObjectsHolder objectsHolder in array)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(value: true);
			}
			if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(value: false);
			}
			if (objectsHolder.ultraWide != null)
			{
				objectsHolder.ultraWide.SetActive(value: false);
			}
		}
	}

	private void SetWide()
	{
		ObjectsHolder[] array = objects;
		foreach (ObjectsHolder objectsHolder in array)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(value: false);
			}
			if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(value: true);
			}
			if (objectsHolder.ultraWide != null)
			{
				objectsHolder.ultraWide.SetActive(value: false);
			}
		}
	}

	private void SetUltraWide()
	{
		ObjectsHolder[] array = objects;
		foreach (ObjectsHolder objectsHolder in array)
		{
			if (objectsHolder.tablet != null)
			{
				objectsHolder.tablet.SetActive(value: false);
			}
			// Without an ultra-wide variant, the wide one is shown instead.
			if (objectsHolder.ultraWide != null)
			{
				if (objectsHolder.wide != null)
				{
					objectsHolder.wide.SetActive(value: false);
				}
				if (objectsHolder.ultraWide != null)
				{
					objectsHolder.ultraWide.SetActive(value: true);
				}
			}
			else if (objectsHolder.wide != null)
			{
				objectsHolder.wide.SetActive(value: true);
			}
		}
	}
}
