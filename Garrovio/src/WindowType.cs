/*
 * The windows of the ball shop (ShopWindowManager.ShowWindow).
 */
public enum WindowType
{
    Purchase,
    Insufficient,
    Locked,
    Transaction,
    Success,
}
