/*
 * Declares a component with no members, so attaching it adds no behaviour.
 */
using Beebyte.Obfuscator;
using UnityEngine;

[Skip]
public class UIPaintImagePool : MonoBehaviour
{

}
