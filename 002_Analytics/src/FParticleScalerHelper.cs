/*
 * Passes ApplyFunctionRecursive a callback that adds an FParticleScaler to each object it receives
 * that has a ParticleSystem and lacks a scaler, so repeated calls never add a second one.
 */
using UnityEngine;


/// <summary>
/// Does extra handling on particles
/// </summary>
static public class FParticleScalerHelper
{
    public static void AddParticleScalerRecursive( this GameObject obj )
    {
      obj.ApplyFunctionRecursive( ( gameObj ) => 
      {
          if( gameObj.GetComponent<ParticleSystem>() == null ) { return; }
          if( gameObj.GetComponent<FParticleScaler>() != null) { return; }

          gameObj.AddComponent<FParticleScaler>();
      });
    }
}
