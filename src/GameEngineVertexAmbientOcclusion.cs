/*
 * Component holding ambient occlusion and indirect lighting settings from the VacuumShaders
 * generator, plus a precomputed flag, with no behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;
using VacuumShaders.AmbientOcclusionGenerator;

public class GameEngineVertexAmbientOcclusion : MonoBehaviour
{
    public VacuumShaders.AmbientOcclusionGenerator.AmbientOcclusion ambientOcclusion;
    public VacuumShaders.AmbientOcclusionGenerator.IndirectLighting indirectLighting;

    public bool isPrefabPreComputed = false;
}
