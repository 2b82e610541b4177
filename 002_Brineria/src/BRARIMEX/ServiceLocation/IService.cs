/*
 * Empty marker interface for services.
 */
namespace BRARIMEX.ServiceLocation {
	public interface IService {
	}
}
