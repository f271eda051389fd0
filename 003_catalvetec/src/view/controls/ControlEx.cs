/*
 * Makes the protected GetTemplateChild lookup callable from outside the control.
 */
using System.Windows.Controls;

namespace ca.talvetec.view.controls
{
	public class ControlEx : Control
	{
		public ControlEx()
		{
			
		}
		
		public object FindTemplateChild(string name)
		{
			return GetTemplateChild(name);
		}
	}
}
