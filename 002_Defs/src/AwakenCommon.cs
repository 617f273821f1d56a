/*
 * An awaken handler whose seven lifecycle and turn overrides are all empty. It adds nothing beyond
 * what AwakenBase does.
 */
using UnityEngine;

public class AwakenCommon : AwakenBase
{
	public AwakenCommon(ref CmnInfo _cmnInfo):
	base(ref _cmnInfo)
	{
	}


	public override void Init()
	{
	}


	public override void Start()
	{
	}


	public override void Update()
	{
	}


	public override void UpdateView()
	{
	}


	public override void Load()
	{
	}
	
	
	public override void Save()
	{
	}


	public override void StartTurn(CALL_TIMING ct)
	{
	}


	public override void EndTurn(CALL_TIMING ct)
	{
	}
}
