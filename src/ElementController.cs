/*
 * Holds an inspector-assigned texture list; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ElementController : MonoBehaviour
{
    public List<Texture> ColorElement;
}
