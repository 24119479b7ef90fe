/// <summary>
/// Declares the command contracts that game events are sent through: each command has an Initialize
/// method and Try methods that return a bool reporting whether they ran. The float, integer and
/// contour commands also take a force flag or force variant. IAlgorithmListener gets a new
/// parameter value or a no-adjustment call and supplies the start value.
/// </summary>
public interface IBoolCommand
{
    void Initialize();
    bool TryExecute(bool value);
}

public interface IFloatCommand
{
    void Initialize();
    bool TryExecute(float argument);
    bool TryForceExecute(float argument);
}

public interface IIntegerCommand
{
    void Initialize();
    bool TryExecute(int argument);
    bool TryForceExecute(int argument);
}

public interface IContourCommand
{
    void Initialize();
    bool TrySpawnTarget(int argument, bool force);
    bool TrySpawnDistractor(int argument, bool force);
}

public interface ISimpleCommand
{
    void Initialize();
    bool TryExecute();
}

public interface IAlgorithmListener
{
    void AdjustParameter(float newValue);
    void NoAdjustment();
    float GetParameterStartValue();
}
