using UnityEngine;

public abstract class Cinematic : MonoBehaviour
{
    public bool isFinished;
    public bool isActivable = true;
    public CinematicNetworkSync cinematicNetworkSync;

    /// <summary>
    /// A button toggles: a finished cinematic is asked back, another is asked to play. Through the
    /// network sync when there is one, so that every peer plays it.
    /// </summary>
    public void askActivation()
    {
        if (!isActivable)
            return;

        if (cinematicNetworkSync != null)
        {
            if (isFinished)
                cinematicNetworkSync.askDesactivationServerRpc();
            else
                cinematicNetworkSync.askActivationServerRpc();
        }
        else
        {
            if (isFinished)
                Desactivate();
            else
                Activate();
        }
    }

    public abstract void Activate();

    // Some cinematics have no way back.
    public virtual void Desactivate()
    {
    }

    // Shows the finished state at once.
    public abstract void FinishedState();
}
