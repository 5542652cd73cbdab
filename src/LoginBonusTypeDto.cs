/// <summary>
/// Wraps one bonus type number taken from a login bonus table entry.
/// </summary>
public class LoginBonusTypeDto
{
	public int BonusType { get; private set; }

	public LoginBonusTypeDto(int data)
	{
		BonusType = data;
	}
}
