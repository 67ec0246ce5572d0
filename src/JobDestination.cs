using System;
using System.Collections;

/// <summary>
/// A destination offered for a job, from the server's [index, cell, company, reward, international 0/1].
/// </summary>
public class JobDestination
{
	public int Idx;
	public string Cell;
	public string Company;
	public int Reward;
	public bool International;

	public JobDestination(IList data)
	{
		Idx = Convert.ToInt32(data[0]);
		Cell = data[1] as string;
		Company = data[2] as string;
		Reward = Convert.ToInt32(data[3]);
		International = Convert.ToInt32(data[4]) == 1;
	}
}
