/// <summary>
/// A card of the passenger list: the companion card itself, whose click hands the girl's ID to the
/// list's callback.
/// </summary>
public class PassengerSelectCell : GiftGirlCell
{
}
