using UnityEngine;

/// <summary>The party (equipment) edit screen. questMode says whether the quest party or a raid party is edited.</summary>
public class EquipmentEdit : MonoBehaviour
{
	public static bool questMode = true;
}
