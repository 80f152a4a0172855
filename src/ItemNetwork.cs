using Unity.Netcode;

// Marks the networked item inside a plug.
public class ItemNetwork : NetworkBehaviour
{
}
