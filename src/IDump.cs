/*
 * Objects that can write their state into a diagnostics dump, one line per entry, each line
 * starting with the given indent.
 */
using System.Text;

public interface IDump
{
    void Dump(StringBuilder sb, string sp);
}
