/*
 * Declares serializable Data1, extending WWWModel, whose vals field nests a Data2 holding two
 * integers.
 */
using UnityEngine;

[System.Serializable]
public class Data1 : WWWModel
{
	public Data2 vals;
}
[System.Serializable]
public class Data2
{
	 public int a;
	 public int b;
}
