/*
 * Empty MonoBehaviour; GameWorld adds it only to the Testing scene's Player object.
 */
using UnityEngine;

namespace Code.Game.Cleaning.Player
{
    public class PlayerControlsProvider : MonoBehaviour
    {
    }
}
