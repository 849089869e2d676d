/*
 * Singleton component that holds three BigMoney fields; its Start method does nothing.
 */
using UnityEngine;

public class MoneyManager : Singleton<MoneyManager>
{
	public BigMoney a;
	public BigMoney b;
	public BigMoney c;

	void Start()
	{

	}
}
