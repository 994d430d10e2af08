using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// ================================================================================
// @Brief
//    Object class of BattleConversationAction
// ================================================================================
[Serializable]
public class BattleConversationActionObject : ScriptableObject {

  public bool fadeToDefaultValue = false;

  /** Behaviour pointer of action */
  public BattleConversationAction parent = null;



  /// <summary>
  /// Does nothing here. Subclasses start one of the coroutines below with the shared waiting queue.
  /// </summary>
  public virtual void Activate( Queue<bool> waitingQueue) {

  }


  /**
  * Pop Window
  * @param text OK버튼을 누르기 전까지 사라지지 않는 windows에 띄울 텍스트
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator PopWindow(string text, Queue<bool> waitingQueue) {

    // Each coroutine here enqueues one entry when it starts and dequeues it when it finishes, so
    // the queue's count is the number of steps still running.
    OnBeginFade( waitingQueue);

    OkPopup popup = IPopUp.Create< OkPopup>();
    popup.FlagsContainer = PopUpFlagsContainer.OnAllFlags;

    popup.Set( string.Empty, text);

    // A destroyed popup compares equal to null through Unity's overloaded operator, so this loop
    // ends once the window is closed.
    while(popup != null) {
      yield return null;
    }

    OnFinishFade( waitingQueue);
  }


  /**
  * Fading UnityEngine.Light's intensity
  * @param value light which will be changed
  * @param fadeValue target light intensity value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeLightIntensity( Light value,
                                                  float fadeValue,
                                                  float fadeSpeed,
                                                  Queue<bool> waitingQueue) {

    OnBeginFade( waitingQueue);

    float t = 0.0f;
    // The start value is captured once, so each frame lerps from it and not from the current
    // intensity.
    float lightIntensity = value.intensity;
		// fadeSpeed must be positive for the loop to end. For example, fadeSpeed 2 at 60 fps takes
		// about 30 frames.
		while( t <= 1.0f) {
			// If the light is destroyed mid-fade, the loop stops but still dequeues, so waiters
			// are released.
			if( value != null) {
				value.intensity = Mathf.Lerp( lightIntensity, fadeValue, t);
				yield return null;
				t += Time.deltaTime * fadeSpeed;
			} else {
        break;
			}
		}

    OnFinishFade( waitingQueue);
  }


  /**
  * Fading UnityEngine.Light's Color
  * @param value light which will be changed
  * @param fadeValue target color value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeLightColor( Light value,
                                               Color fadeValue,
                                               float fadeSpeed,
                                               Queue<bool> waitingQueue) {
   OnBeginFade( waitingQueue);

   float t = 0.0f;
   Color lightColor = value.color;
   while( t <= 1.0f) {
     if( value != null) {
       value.color = Color.Lerp( lightColor, fadeValue, t);
       yield return null;
       t += Time.deltaTime * fadeSpeed;
     } else {
       break;
     }
   }

   OnFinishFade( waitingQueue);
  }


  /**
  * Sprite의 color 변경
  * @param value color가 변경된 sprite
  * @param fadeValue target color value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeGUIColor( SpriteBase value,
                                             Color fadeValue,
                                             float fadeSpeed,
                                             Queue<bool> waitingQueue) {
    OnBeginFade( waitingQueue);

    float t = 0.0f;
    Color color = value.color;
    while( t <= 1.0f) {
      if( value != null) {
        value.SetColor( Color.Lerp( color, fadeValue, t));
        yield return null;
        t += Time.deltaTime * fadeSpeed;
      } else {
        break;
      }
    }

    OnFinishFade( waitingQueue);
  }


  /**
  * Card의 property color 변경
  * @param value property color가 변경된 UnityEngine.Renderer
  * @param fadeValue target color value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeRendererColor( Renderer value,
                                                  Color fadeValue,
                                                  float fadeSpeed,
                                                  Queue<bool> waitingQueue) {

   OnBeginFade( waitingQueue);

   float t = 0.0f;
   // The start color comes from the shared material. Writing through material gives this renderer
   // its own instance, so other users of the shared material are untouched.
   Color color = value.sharedMaterial.color;
   while( t <= 1.0f) {
     if( value != null) {
       value.material.color = Color.Lerp( color, fadeValue, t);
       yield return null;
       t += Time.deltaTime * fadeSpeed;
     } else {
       break;
     }
   }

   OnFinishFade( waitingQueue);
  }


  /**
  * GameObject에 attach된 Renderer 등의 component color 변경
  * @param value color가 변경될 GameObject
  * @param fadeValue target color value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeRenderers( GameObject value,
                                              Color fadeValue,
                                              float fadeSpeed,
                                              Queue<bool> waitingQueue) {
     OnBeginFade( waitingQueue);

     Renderer[] renderers = value.GetComponentsInChildren<Renderer>();
     // The original shaders are kept per renderer and restored after the fade.
     Shader[] prevShaders = Array.ConvertAll( renderers, r => r.sharedMaterial.shader);
     // Every child renderer uses this shader for the whole fade.
     Shader shader = Shader.Find( "Transparent/VertexLit_Zwrite");

     foreach( Renderer renderer in renderers) {
       renderer.material.shader = shader;
     }

     float t = 0.0f;
     // Read after the shader swap, from each renderer's own material instance.
     Color[] colors = Array.ConvertAll( renderers, r => r.material.color);

     while( t <= 1.0f) {
       for( int i = 0; i < renderers.Length; i++) {
         renderers[i].material.color = Color.Lerp( colors[i], fadeValue, t);
       }
       yield return null;
       t += Time.deltaTime * fadeSpeed;
     }

     // Only the shaders are restored. The colors stay at the faded value.
     for( int i = 0; i < renderers.Length; i++) {
       renderers[i].material.shader = prevShaders[i];
     }

     OnFinishFade( waitingQueue);
  }


  /**
  * 카드 및 그 이펙트의 color 변경
  * @param beginshaderName fade 시작 전에 적용할 shader 이름
  * @param endshaderName fade 종료 후에 적용할 shader 이름
  * @param fadeValue target color value
  * @param fadeSpeed speed of fading
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator FadeAllCards( string beginshaderName,
                                          	 string endshaderName,
                                             Color fadeValue,
                                             float fadeSpeed,
                                             Queue<bool> waitingQueue) {
    OnBeginFade( waitingQueue);

    List< Renderer> renderers = new List<Renderer>();
    // FindObjectsOfTypeAll also returns inactive cards.
    foreach( Card card in FindObjectsOfTypeAll( typeof( Card))) {
      Renderer renderer = card.GetComponentInChildren<Renderer>();
      if( renderer != null) {
        renderers.Add( renderer);
      }
    }

    // With no cards nothing changes, but the queue entry is still removed.
    if( renderers.Count > 0) {
      // Only the first renderer's shader is checked. All card renderers are expected to share it.
      if( beginshaderName != renderers[0].sharedMaterial.shader.name) {
        Shader newShader = Shader.Find( beginshaderName);
        foreach( Renderer renderer in renderers) {
          if( renderer != null) {
            // Each card renderer is expected to have at least two materials, and both change
            // together.
            renderer.materials[0].shader = newShader;
            renderer.materials[1].shader = newShader;
          }
        }
      }

      float t = 0.0f;
      // All cards fade from the first renderer's shared color.
      Color color = renderers[0].sharedMaterial.color;
      // Unscaled real time is used, so this fade runs even when Time.timeScale is 0. For example,
      // fadeSpeed 0.5 takes about two seconds.
      float startTime = Time.realtimeSinceStartup;
      Color endcolor = Color.Lerp( color, fadeValue, t);

      while( t <= 1.0f) {
        yield return null;
        t += (Time.realtimeSinceStartup - startTime) * fadeSpeed;
        startTime = Time.realtimeSinceStartup;
        endcolor = Color.Lerp( color, fadeValue, t);
        foreach( Renderer renderer in renderers) {
          if( renderer != null) {
            renderer.materials[0].color = endcolor;
            renderer.materials[1].color = endcolor;
          }
        }
      }

      // The end shader is applied only when it differs from the begin shader.
      if( beginshaderName != endshaderName) {
        Shader newShader = Shader.Find( endshaderName);
        foreach( Renderer renderer in renderers) {
          if( renderer != null) {
            renderer.materials[0].shader = newShader;
            renderer.materials[1].shader = newShader;
          }
        }
      }
    }

    OnFinishFade( waitingQueue);
  }


  /**
  * GameObject의 active 변경
  * @param go active를 변경할 GameObject
  * @param value active value
  * @param waitingQueue 순차작동을 위해 구독중인 다른 event을 기다리게 하는 대기열 queue
  */
  protected static IEnumerator SetGameobjectActive( GameObject go,
                                                    bool value,
                                                    Queue<bool> waitingQueue) {

    OnBeginFade( waitingQueue);

    go.SetActiveRecursively( value);

    // Holds the queue entry for one frame after the change.
    yield return null;

    OnFinishFade( waitingQueue);
  }


	protected static void OnBeginFade( Queue<bool> waitingQueue) {
    waitingQueue.Enqueue( true);
  }


	/// <summary>
	/// Dequeue throws on an empty queue, so every OnFinishFade must follow an OnBeginFade.
	/// </summary>
	protected static void OnFinishFade( Queue<bool> waitingQueue) {
    waitingQueue.Dequeue();
  }
}
