/*
 * At Start and on each ChangeTexture call, shows the texture GameManager.backfotoIndex picks.
 */
using UnityEngine;

public class TextureRandomizer : MonoBehaviour {

    public Texture[] availableTextures;

    void Start () {
        ChangeTexture ();
    }

    public void ChangeTexture () {
        GetComponent<Renderer> ().material.mainTexture = availableTextures [GameManager.backfotoIndex];
    }
}
