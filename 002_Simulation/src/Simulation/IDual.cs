/*
 * Declares the commit step that ManagerDual.Flush calls on each registered buffer.
 */
namespace Simulation
{
    public interface IDual
    {
        void Flush();
    }
}
