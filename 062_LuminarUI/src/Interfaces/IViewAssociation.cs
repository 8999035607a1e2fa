/*
 * Receives a dictionary that maps string view keys to view types.
 */
using System;
using System.Collections.Generic;

namespace Luminar.UI.Interfaces
{
	public interface IViewAssociation
	{
		void AssociateViews(Dictionary<string, Type> keys);
	}
}
