/*
 * Labels a plug with a type name that Pluggable sockets compare against their own name before they
 * accept it.
 */
using UnityEngine;

public class PlugType : MonoBehaviour
{
    public string PlugTypeName;
}
