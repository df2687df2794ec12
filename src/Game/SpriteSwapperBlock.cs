/*
 * Component that blends a SpriteRenderer towards a second sprite through a material and a
 * per-renderer MaterialPropertyBlock, also in edit mode. On enable it swaps in the material,
 * falling back to DayNightCycler's, keeps the old one, applies swapAlpha and joins
 * DayNightCycler's swapper list. On disable it restores the material and leaves the list. Sample
 * writes the second texture, the UV offset and the blend factor into the block.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    [ExecuteInEditMode]
    public class SpriteSwapperBlock : MonoBehaviour
    {
        public SpriteRenderer renderer;
        public Sprite sprite;
        public Material material;
        [Range(0f, 1f)]
        public float swapAlpha;

        private Material defMat;
        private MaterialPropertyBlock block;

        public void OnEnable()
        {
            if (!renderer)
                renderer = GetComponent<SpriteRenderer>();
            if (!material)
                material = DayNightCycler.Instance.spriteSwapperMaterial;
            
            if (!renderer || !sprite || !material)
                return;
            
            if (block == null)
                block = new MaterialPropertyBlock();
            // The renderer's material at enable time is kept so OnDisable can put it back.
            defMat = renderer.sharedMaterial;
            renderer.sharedMaterial = material;
            Sample(swapAlpha);
            DayNightCycler.Instance.spriteSwappers.AddLast(this);
        }

        public void OnDisable()
        {
            // Puts the material back only if OnEnable swapped it, under the same test.
            if (renderer && sprite && material)
                renderer.sharedMaterial = defMat;
            DayNightCycler.Instance.spriteSwappers.Remove(this);
        }

        public void Sample(float swapAlpha)
        {
            if (!renderer || !sprite || !material)
                return;
            // Reading the current block first keeps other properties already set on this renderer.
            renderer.GetPropertyBlock(block);
            block.SetTexture("_SecondTex", sprite.texture);
            // xy is the swap sprite's first UV minus the shown sprite's first UV; z is 0 and w
            // carries the blend factor.
            Vector4 offset =
                    new Vector4(
                        sprite.uv[0].x - renderer.sprite.uv[0].x,
                        sprite.uv[0].y - renderer.sprite.uv[0].y,
                        0f,
                        swapAlpha
                    );
            block.SetVector("_TexOffset", offset);
            renderer.SetPropertyBlock(block);
        }
    }
}
