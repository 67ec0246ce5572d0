/// <summary>
/// A light truck: it carries light cargo and hitches no trailer.
/// </summary>
public class LightTruck : VehicleInputManager
{
}
