/*
 * Base component holding a data document and an option document for subclasses.
 */
using UnityEngine;

public class ListRowPartsBase : MonoBehaviour {
    public Document document;
    public Document option;
}
