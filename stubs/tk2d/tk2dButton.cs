// Stands in for 2D Toolkit's tk2dButton: a button component the game only names as a parameter type.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
}
