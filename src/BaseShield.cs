/// <summary>
/// 护盾基类
/// </summary>
public class BaseShield : Enemy
{
	/// <summary>
	/// 掌控者(摄魂香菇)
	/// </summary>
	public Enemy	owner;
	/// <summary>
	/// A shield with no owner is removed as a summon at its own grid index. A shield with an owner
	/// instead asks the owner to remove it.
	/// </summary>
	public virtual void onSheildBorken()
	{
		if (owner == null)
		{
			EnemyManager.Instance.removeSummorByIndex(index.x, index.y);
		}
		else
		{
			owner.removeSheild();
		}
	}

    protected override void OnEnable()
    {
        base.BaseOnEnable();
    }

	/// <summary>
	/// 隐藏UI
	/// </summary>
	public void hideUI()
	{
		if (isShield)
		{
			enableCollider(false);
		}
	}
}
