/// <summary>
/// Contract for objects that accept an amount of power passed in.
/// </summary>
public interface IPowerConsumer {
    void ReceivePower(float transferredPower);
}
