// Stand-in for the VacuumShaders ambient occlusion generator, written for this project: the scripts only declare
// fields of these two settings types.
using System;

namespace VacuumShaders.AmbientOcclusionGenerator
{
	[Serializable]
	public class AmbientOcclusion { }

	[Serializable]
	public class IndirectLighting { }
}
