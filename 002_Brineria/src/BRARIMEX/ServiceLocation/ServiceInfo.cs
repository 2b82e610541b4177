/*
 * Plain record holding a service object together with its type and name.
 */
using System;

namespace BRARIMEX.ServiceLocation {
	public struct ServiceInfo {
		public Type type;
		public string name;
		public object service;
	}
}
