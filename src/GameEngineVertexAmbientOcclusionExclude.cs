/*
 * Empty component with no fields or methods, so only its presence can matter.
 */
using UnityEngine;
using UnityEngine.Serialization;
using VacuumShaders.AmbientOcclusionGenerator;

public class GameEngineVertexAmbientOcclusionExclude : MonoBehaviour
{
}
