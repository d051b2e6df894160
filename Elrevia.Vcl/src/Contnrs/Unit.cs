namespace Elrevia.Vcl.Contnrs
{
    /// <summary>
    /// The unit's own code: it has nothing to set up, but the units that use it run its class
    /// constructor in their start-up order.
    /// </summary>
    public class Unit
    {
    }
}
