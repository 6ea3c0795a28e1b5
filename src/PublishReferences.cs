using UnityEngine;

// The publisher's asset that GlobalController holds for the build; the scripts read nothing from it.
[CreateAssetMenu]
public class PublishReferences : ScriptableObject
{
}
