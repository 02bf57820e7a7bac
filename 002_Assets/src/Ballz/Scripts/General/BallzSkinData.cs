/*
 * Restyles a ball when a skin is applied. It swaps the mesh and material, spawns attachment
 * prefabs, tints a death particle, and builds a gradient ramp texture for the trail. Baseline
 * mesh, material, trail and particle references are static, captured from the first renderer
 * passed in, and shared by every skin instance. Each Apply undoes the previous skin's mesh swap
 * and destroys its attachments before applying its own. SkinDataComparer orders skins by rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Returns only -1, 0 or 1. For example, rarities 3 and 1 differ by 2, which clamps to 1. Both
/// arguments must be BallzSkinData or the cast throws.
/// </summary>
public class SkinDataComparer : System.Collections.IComparer {
    public int Compare(object x, object y) {
        return Mathf.Clamp((int)((BallzSkinData)x).Rarity - (int)((BallzSkinData)y).Rarity, -1, 1);
    }
}

[CreateAssetMenu(fileName = "Skin", menuName = "Rush/Skin", order = 1)]
public class BallzSkinData : SkinData {
    public Texture2D Texture;
    
    public Gradient TrailColor;
    
    public SkinRarity Rarity;
    
    public GameObject[] Attachments;
    
    /// <summary>
    /// Caches one ramp texture per skin, so each gradient is built once. Apply stores it after the
    /// lookup.
    /// </summary>
    private static Dictionary<BallzSkinData, Texture2D> s_Gradients;
    
    private static GameObject s_TrailObject;
    
    private static Material s_TrailMaterial;
    
    private static Mesh s_BaseMesh;
    
    /// <summary>
    /// Set when a skin mesh replaced the base mesh, so that the next skin without a mesh puts
    /// s_BaseMesh back.
    /// </summary>
    private static bool s_ChangedMesh;
    
    private static Material s_BaseMaterial;
    
    private static bool s_ChangedMaterial;
    
    /// <summary>
    /// Attachment instances spawned by the last applied skin, destroyed on the next Apply.
    /// </summary>
    private static GameObject[] s_Attachments;
    
    private static ParticleSystem s_DeathParticle;
    
    public bool UseTrail = true;
    
    public bool Rotate = true;
    
    public Material Material;
    
    public Mesh Mesh;
    
    /// <summary>
    /// Each static is captured only while it is still null, so the first renderer seen defines the
    /// baseline. The particle and trail are searched under the renderer's parent.
    /// </summary>
    private void InitStatic(Renderer renderer) {
        if (s_Gradients == null) {
            s_Gradients = new Dictionary<BallzSkinData, Texture2D>();
        }
        if (s_BaseMesh == null) {
            s_BaseMesh = renderer.GetComponent<MeshFilter>().sharedMesh;
        }
        if (s_BaseMaterial == null) {
            // Copied, so changing the base material's texture never edits the renderer's original
            // shared material asset.
            s_BaseMaterial = new Material(renderer.sharedMaterial);
        }
        if (s_DeathParticle == null) {
            s_DeathParticle = renderer.transform.parent.GetComponentInChildren<ParticleSystem>(true);
        }
        TrailRenderer trailRenderer = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
        // Without a trail the method returns here, leaving the trail statics unset. Apply then
        // stops after tinting the death particle.
        if (trailRenderer == null) {
            return;
        }
        if (s_TrailObject == null) {
            s_TrailObject = trailRenderer.gameObject;
        }
        if (s_TrailMaterial == null) {
            // The copied material is assigned to the trail renderer, so ramp changes affect only
            // this copy and not the shared asset.
            s_TrailMaterial = new Material(trailRenderer.sharedMaterial);
            trailRenderer.material = s_TrailMaterial;
        }
        if (s_RampPropertyID < 0) {
            s_RampPropertyID = Shader.PropertyToID("_Ramp");
        }
    }
    
    /// <summary>
    /// Builds a 256x2 texture in which pixel i samples the gradient at i/256, so pixel 255 samples
    /// 0.996 and never exactly 1. Both rows are identical. This method reads the cache but does not
    /// write to it.
    /// </summary>
    private static Texture2D GetGradientTexture(BallzSkinData skin) {
        Texture2D gradients;
        if (s_Gradients.ContainsKey(skin)) {
            gradients = s_Gradients[skin];
        }
        else {
            gradients = new Texture2D(256, 2, TextureFormat.ARGB32, false, false);
            gradients.filterMode = FilterMode.Bilinear;
            for (int pixelNumber = 0; pixelNumber < 256; pixelNumber++) {
                Color pixelColor = skin.TrailColor.Evaluate(pixelNumber / 256f);
                for (int lineNumber = 0; lineNumber < 2; lineNumber++) {
                    gradients.SetPixel(pixelNumber, lineNumber, pixelColor);
                }
            }
            gradients.Apply();
        }
        return gradients;
    }
    
    /// <summary>
    /// Order matters: statics are captured first, then the mesh, material and attachments are
    /// applied. The death particle is tinted before the trail check, so it is updated even when
    /// there is no trail.
    /// </summary>
    public override void Apply(Renderer renderer) {
        InitStatic(renderer);
        if (Mesh != null) {
            renderer.GetComponent<MeshFilter>().mesh = Mesh;
            s_ChangedMesh = true;
        }
        else {
            if (s_ChangedMesh) {
                renderer.GetComponent<MeshFilter>().mesh = s_BaseMesh;
                s_ChangedMesh = false;
            }
        }
        if (Material != null) {
            if (Texture != null) {
                // Writes the texture onto the skin's own Material asset, so every renderer using
                // that material shows it.
                Material.mainTexture = Texture;
            }
            renderer.material = Material;
            s_ChangedMaterial = true;
        }
        else {
            // Both branches put this skin's Texture, which may be null, on the base material and
            // assign it. The flag is just cleared when a skin material had been in use.
            if (s_ChangedMaterial) {
                s_BaseMaterial.mainTexture = Texture;
                renderer.material = s_BaseMaterial;
                s_ChangedMaterial = false;
            }
            else {
                s_BaseMaterial.mainTexture = Texture;
                renderer.material = s_BaseMaterial;
            }
        }
        // Previous attachments are destroyed immediately so that they don't stack with the new
        // ones.
        if (s_Attachments != null) {
            for (int i = 0; i < s_Attachments.Length; i++) {
                if (s_Attachments[i] != null) {
                    Object.DestroyImmediate(s_Attachments[i]);
                }
            }
            s_Attachments = null;
        }
        if (Attachments != null && Attachments.Length > 0) {
            s_Attachments = new GameObject[Attachments.Length];
            for (int i = 0; i < Attachments.Length; i++) {
                // Spawned as children of the renderer and placed at its local origin.
                GameObject temp = Object.Instantiate<GameObject>(Attachments[i], renderer.transform, false);
                temp.transform.localPosition = Vector3.zero;
                s_Attachments[i] = temp;
            }
        }
        ApplyToDeathParticle(s_DeathParticle);
        if (s_TrailObject == null) {
            return;
        }
        // Skins without a trail just hide the shared trail object, which the next trail skin
        // reactivates.
        if (!UseTrail) {
            s_TrailObject.SetActive(false);
            return;
        }
        Texture2D texture2D = GetGradientTexture(this);
        s_TrailObject.SetActive(true);
        s_Gradients[this] = texture2D;
        // The ramp is set on the shared trail material and on the trail renderer found again under
        // the parent, so both carry this skin's gradient.
        s_TrailMaterial.SetTexture(s_RampPropertyID, texture2D);
        TrailRenderer newTrailRenderer = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
        newTrailRenderer.material.SetTexture(s_RampPropertyID, texture2D);
    }
    
    /// <summary>
    /// The particle's colour over lifetime uses the same gradient as the trail.
    /// </summary>
    public void ApplyToDeathParticle(ParticleSystem particle) {
        ParticleSystem.ColorOverLifetimeModule colorModule = particle.colorOverLifetime;
        colorModule.color = TrailColor;
    }
    
    /// <summary>
    /// Holds -1 until InitStatic resolves the _Ramp shader property ID on a renderer that has a
    /// trail.
    /// </summary>
    private static int s_RampPropertyID = -1;
}
