/*
 * Runs a one-shot crystal explosion when the object tagged MainPlayer enters the trigger.
 * Activation is either requested through the network sync or done locally. PlayEffect then drives
 * sound, camera shake and glow for about 6.65 seconds, after which FinishedState stops the player
 * and reloads the level.
 */
using UnityEngine;
using System.Collections;
public class CrystalExplosionCinematic : Cinematic
{
    public SuperLevelReloader superLevelReloader;
    public AudioSource audioSourceHum;
    public AudioSource audioSourceExplode;
    public AudioSource audioSourceScifiRiser;
    public CameraShakeSource cameraShakeSource;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer") && !isFinished)
        {
            // When a network sync exists, activation is requested from the server and not started
            // here, so the same Activate path can run on every peer.
            if (cinematicNetworkSync!=null)
            {
                    cinematicNetworkSync.askActivationServerRpc();
            }else
            {
                    Activate();
            }
        }
    }
    private GlowEffect glow;
    void OnEnable(){

        // Cached here because PlayEffect needs both glow.lightGo and StartGlow.
        glow = GetComponent<GlowEffect>();
    }
    public override void Activate()
    {
        // The guard keeps a repeated trigger or server call from starting a second overlapping
        // explosion.
        if (isFinished)
            return;

        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState(){
        Gamecontroller.Singleton.player.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        superLevelReloader.LevelReload();
    }

    private IEnumerator PlayEffect()
    {
        audioSourceScifiRiser.Play();
        audioSourceHum.Play();
        glow.lightGo.intensity = 400;
        cameraShakeSource.Play();
        // The riser, hum and shake run for six seconds. The glow, explosion sound and shake
        // magnitude of 1 then follow, and the level reloads 0.65 s after that.
        yield return new WaitForSeconds(6f);
        cameraShakeSource.magnitude = 1;

        glow.StartGlow();

        audioSourceExplode.Play();
        yield return new WaitForSeconds(0.65f);
        FinishedState();
    }
}
