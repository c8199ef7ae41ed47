/// <summary>
/// Contract for receivers that are handed a signal source to read.
/// </summary>
public interface ISignalTarget {

    void SignalValue(ISignalSource source);
}
