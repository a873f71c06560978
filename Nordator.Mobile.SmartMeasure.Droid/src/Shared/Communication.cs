// CommunicationService imports this namespace; nothing in it is used.
namespace Nordator.Mobile.SmartMeasure.Shared.Communication
{
}
