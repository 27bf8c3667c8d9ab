using UnityEngine;
using System.Collections.Generic;
 
//  The Animated script uses UV mapping to display each frame in the material.  
// This  allows you to easily support animated sprites for any unity build in 
// shader that uses the main texture property.  
 
// It divides the texture space into a number of sections based on the number of
//  tiles across the image is as with the uvAnimationTileX and uvAnimationTileY 
// attributes. Once the script knows the tile size, it changes the offset which is x,y to
// display the appropriate tile.
 
// Attach this script to an object whose renderer uses the animated material.
// Depending on the size of your image, you will need to adjust the uvAnimationTile
// settings and the framesPerSecond amount for your particular animation.  By 
// default it is set to 4,4 for a 16 frame animation that animates at 30 frames 
// per second.
public class Animated : MonoBehaviour { 
     
    int lastTick = int.MinValue;
     
    // These are private because they are setup on start up by the script.
     
    private Renderer renderer;
    float uTime = 0; 
     
    // How many tiles in your texture along x and y.
    const int uvAnimationTileX = 4; 
    const int uvAnimationTileY = 4; 
     
    // The number of frames you want to display per second.
     
    const float framesPerSecond = 30.0f;
     
    // Replaces the shared material with a copy that is shared by every
    // object using the same original material.
     
    void Start() {
        renderer = GetComponent<Renderer>(); 
         var materialId = renderer.sharedMaterial.GetInstanceID();
        if (!dict.ContainsKey(materialId)) {
            var copy = new Material(renderer.sharedMaterial);
            copy.name += " (Copy)";
            dict.Add(materialId, copy);
        }
        renderer.sharedMaterial = dict[materialId];
    }
     
    // This is called in the Update function so that the
    // uv mapping can be updated regularly based on the number
    // of seconds elapsed.
     
    void Update() {
        if (lastTick == Time.frameCount) return;
        lastTick = Time.frameCount;

        uTime += Time.deltaTime; 
         
        // Calculate current frame using rounding
         
        int uFrameIndex = Mathf.RoundToInt(uTime * framesPerSecond);
         
        // Repeat when exhausting all frames
         
        uFrameIndex = uFrameIndex % (uvAnimationTileX * uvAnimationTileY); 
         
        // Size of every tile
         
        Vector2 uvScale = new Vector2(1.0f/uvAnimationTileX, 1.0f/uvAnimationTileY); 
                     
        // Split into horizontal and vertical index
         
        int uIndex = uFrameIndex % uvAnimationTileX; 
        int vIndex = (uFrameIndex / uvAnimationTileX); 
                     
        // Build offset
        // v coordinate is the bottom of the image in opengl so we need to invert.
         
        Vector2 uvOffset = new Vector2(uIndex * uvScale.x, (1.0f - uvScale.y) - vIndex * uvScale.y); 
        
        renderer.sharedMaterial.mainTextureOffset = uvOffset; 
        renderer.sharedMaterial.mainTextureScale = uvScale; 
    }
    static readonly Dictionary<int, Material> dict = new Dictionary<int, Material>();
} 
