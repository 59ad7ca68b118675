// Replacement for the outside Skidmarks script, which can't be had here: it keeps the tyre marks'
// bookkeeping in a ring of fixed size. Drawing them is the renderer's part and is not written.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	private struct markSection
	{
		public Vector3 position;
		public Vector3 normal;
		public float intensity;
		public int lastIndex; // the mark this one continues, -1 for none
	}

	private const int maxMarks = 1024;
	private markSection[] marks = new markSection[maxMarks];
	private int numMarks;

	/// <summary>
	/// Stores a mark and returns its index, to be handed back as lastIndex by the next call.
	/// </summary>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = numMarks % maxMarks;
		marks[index].position = pos;
		marks[index].normal = normal;
		marks[index].intensity = Mathf.Clamp01(intensity);
		marks[index].lastIndex = lastIndex;
		numMarks++;
		return index;
	}
}
