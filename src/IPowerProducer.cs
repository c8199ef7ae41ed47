/// <summary>
/// Contract for power sources: report available power and answer power requests.
/// </summary>
public interface IPowerProducer {
    float AvailablePower { get; }
    float RequestPower(float transferredPower);
}
