/*
 * Defines two simulation kinds, numbered 0 and 1 by default.
 */
namespace GarsaTec
{
    public enum SimulationType
    {
      Waves,
      TimeSimulation
    }
}
