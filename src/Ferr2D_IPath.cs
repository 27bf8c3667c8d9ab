/*
 * Declares one rebuild operation with a flag that selects a full rebuild.
 */
using UnityEngine;

public interface Ferr2D_IPath
{
	void Build(bool aFullRebuild);
}
