/*
 * Sets render queues on the renderer's shared materials at start. The first material gets queue,
 * then queues overrides each material by index, up to the shorter of the two arrays.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour {
    public int[] queues;
    public int queue = 1;

    public void Start() {
        if (!renderer || !renderer.sharedMaterial || queues == null) {
            enabled = false;
            return;
        }
        renderer.sharedMaterial.renderQueue = queue;
        for (int i = 0; i < queues.Length && i < renderer.sharedMaterials.Length; i++) {
            renderer.sharedMaterials[i].renderQueue = queues[i];
        }
    }
}
