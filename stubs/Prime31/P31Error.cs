// Stand-in for Prime31's P31Error: the error a Prime31 plug-in reports.
namespace Prime31
{
	public class P31Error
	{
	}
}
