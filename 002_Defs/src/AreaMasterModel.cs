/*
 * Plain serializable data records with no behavior of their own. AreaMasterModel extends
 * StageModel with AI settings, integer parameters and arrays of FieldObjModel, EnemyModel,
 * FieldItemModel and FieldGimmickModel entries. FieldItemModel, FieldObjModel and
 * FieldGimmickModel are the element types of those arrays and hold only integer fields, plus one
 * GameUtility.FieldObject enum.
 */
using System;

[Serializable]
public class AreaMasterModel : StageModel
{
	public AI_TYPE ai;
	public AI_MODE aiMode;
	
	public int turn;
	public int boss;
	
	public FieldObjModel[] objects;
	public EnemyModel[] units;

	public int onFItemProb;
	public FieldItemModel[] onFieldItems;

	public int offFItemProb;
	public int offFItemMax;
	public FieldItemModel[] offFieldItems;
	
	public int pmonDirec;
	public int nextDirec;
	public int pmonPos1;
	public int pmonPos2;
	public int pmonPos3;
	public int pmonPos4;

	public FieldGimmickModel[] fieldGimmicks;

	public int maxTurn;
	public int fProb;
	public int reviveCnt;

	public int necroFlg;
	public int type;
}

[Serializable]
public class FieldItemModel
{
	public int fItemId;
	public int fItemProb;
}

[Serializable]
public class FieldObjModel
{
	public GameUtility.FieldObject objId;
	public int min;
	public int max;
	public int pos;
	public int prm1;
	public int prm2;
	public int prm3;	
}

[Serializable]
public class FieldGimmickModel
{
	public int gid;

	public int id;

	public int mask;

	public int shotMin;

	public int shotMax;

	public int turn;

	public int prob;
}
