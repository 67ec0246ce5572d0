using System.Collections;

/// <summary>
/// A destination offered for a job.
/// </summary>
public class JobDestination
{
	public int Idx;

	public JobDestination(IList data)
	{
	}
}
