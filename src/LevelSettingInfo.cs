/*
 * Component whose only content is one LevelSetting field on its GameObject.
 */
using UnityEngine;

public class LevelSettingInfo : MonoBehaviour
{
    public LevelSetting levelSetting;
}
