using UnityEngine;

/// <summary>A full-screen mask behind windows and loading views; screens switch its object on and off.</summary>
public class CommonMask : MonoBehaviour
{
}
