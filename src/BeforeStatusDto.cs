/*
 * Holds four integer balances read from a server response dictionary. The constructor converts
 * each value with Convert.ToInt32 and stores it, and plain read-write properties expose it.
 */
using System;
using System.Collections.Generic;

public class BeforeStatusDto
{
	private int prevFreePoint;

	private int prevChargePoint;

	private int prevFreeHeart;

	private int prevChargeHeart;

	public int PrevFreePoint
	{
		get
		{
			return prevFreePoint;
		}
		set
		{
			prevFreePoint = value;
		}
	}

	public int PrevChargePoint
	{
		get
		{
			return prevChargePoint;
		}
		set
		{
			prevChargePoint = value;
		}
	}

	public int PrevFreeHeart
	{
		get
		{
			return prevFreeHeart;
		}
		set
		{
			prevFreeHeart = value;
		}
	}

	public int PrevChargeHeart
	{
		get
		{
			return prevChargeHeart;
		}
		set
		{
			prevChargeHeart = value;
		}
	}

	public BeforeStatusDto(IDictionary<string, object> data)
	{
		// Every key is read with the indexer and no ContainsKey check, so a missing key throws,
		// while a null value converts to zero.
		prevFreePoint = Convert.ToInt32(data["before_free_point"]);
		prevChargePoint = Convert.ToInt32(data["before_charge_point"]);
		PrevFreeHeart = Convert.ToInt32(data["before_free_heart"]);
		PrevChargeHeart = Convert.ToInt32(data["before_charge_heart"]);
	}
}
