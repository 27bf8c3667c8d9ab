/*
 * Fades a component's colour between a captured original and the serialized target colour, with
 * only one coroutine running at a time. The forward start stores the current colour in
 * originalColor before it tweens toward the target. The reverse start tweens back to originalColor
 * without capturing it, so a forward start must come first. Subclasses supply how colour is read
 * and written for T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.MiniScripts.Util {
    
    
    
    abstract class TweenColorBase<T> : MonoBehaviour {
        [SerializeField] private Color color;
        
        [SerializeField] private bool randomTween;
        /// <summary>
        /// Bounds in seconds for random durations, shown in the inspector only while RandomTween
        /// returns true.
        /// </summary>
        [SerializeField, Inspect(nameof(RandomTween))] private float from;
        [SerializeField, Inspect(nameof(RandomTween))] private float to;
        protected T component;
        
        
        protected Color originalColor;
        
        Coroutine coroutine;
        
        
        
        public abstract Color SetColor(Color color=new Color());
        public abstract Color SetOriginalColor();

        
        
        public void StartColorTween(float seconds) {  getComponent();  originalColor = SetOriginalColor();
            // Stopping the running tween keeps two coroutines from writing the colour on the same
            // frames.
            if (!(coroutine is null)) StopCoroutine(coroutine);
            coroutine = StartCoroutine( ColorTween(seconds, SetColor() ) );
        }

        
        
        public void StartReverseColorTween(float seconds) {  getComponent(); 
            if (!(coroutine is null)) StopCoroutine(coroutine);
            coroutine = StartCoroutine( ColorTween(seconds, SetColor() ,true) );
        } 
        
        

        public void StartRandomColorTween() {
            StartColorTween( UnityEngine.Random.Range(from, to));
        }
        

        public void StartRandomReverseColorTween() {
            StartReverseColorTween( UnityEngine.Random.Range(from, to));
        }
        
        
        IEnumerator ColorTween(float seconds, Color color, bool reverse = false) {
            
            foreach (Percentage step in new CoroutineInterval(seconds.seconds())) {
                
                // When step.value is 0.25 the weight is 0.75, so a forward tween sits three
                // quarters of the way from color back to the start colour.
                if (reverse) SetColor( Color.Lerp(color, this.color, 1 - step.value));
                else SetColor(Color.Lerp( this.color, color, 1 - step.value ));
                
                yield return null;
            }
            
            // Setting the end colour after the loop makes the result exact, whatever weight the
            // last step left.
            if (reverse) SetColor( originalColor );  
            else SetColor( this.color );  
            
        }

        
        public void getComponent() {  if (component == null) component = GetComponent<T>();  }

        bool RandomTween() => this.randomTween; 
        
        
    }
}
