/*
 * Holds one defender and the attack units aimed at it. Check drops attackers whose attacker is not
 * AttackOK and reports whether any remain.
 */
using UnityEngine;
using System.Collections.Generic;

// 攻撃ユニットに対してアタックルートを管理する
public class JudgeInfo
{
	public UnitController defender = null;

	public List< AttackUnit > attackers = new List< AttackUnit >();

	private JudgeInfo() { }

	public JudgeInfo( UnitController defender )
	{
		this.defender = defender;
	}

	public void AttachAttacker( AttackUnit atkUnit )
	{
		attackers.Add( atkUnit );
	}

	//	攻撃可能か確認
	public bool Check()
	{
		if ( defender.Dead || defender.Grave )
		{
			return false;
		}

		List< AttackUnit > atkUnits = new List< AttackUnit >();

		for ( int i = 0; i < attackers.Count; i++ )
		{
			AttackUnit atkUnit = attackers[ i ];

			if ( atkUnit.attacker.AttackOK )
			{
				atkUnits.Add( atkUnit );
			}
		}
		// Replaces the list rather than editing it, so a list read earlier keeps the old entries.
		// A dead or grave defender returns false first and leaves attackers untouched.
		attackers = atkUnits;

		return ( attackers.Count > 0 );
	}
}
