/*
 * Declares how one HelmetConditionItemResponse is built from an event through a caller delegate,
 * using an int alarmDelay. There is an async form working from the request and a sync form given
 * the sensor. The interface also extends IProcess.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Abstract.Helpers;

public interface ISpecificSensorConditionHelper : IProcess
{
	Task<HelmetConditionItemResponse<TCondition>> GetAsync<TCondition, TEvent>(
		ISpecificConditionRequest request,
		int alarmDelay,
		GetConditionByEvent<TEvent, TCondition> getConditionByEvent
	)
		where TEvent : class, IInventorySpecificMetrics, IInventoryUnknownState, new();

	/// <summary>
	/// The sensor is nullable, so this form must produce a response even when no event is passed.
	/// </summary>
	HelmetConditionItemResponse<TCondition> Get<TCondition, TEvent>(
		ISpecificConditionRequest request,
		TEvent? sensor,
		int alarmDelay,
		GetConditionByEvent<TEvent, TCondition> getConditionByEvent
	)
		where TEvent : class, IInventorySpecificMetrics, IInventoryUnknownState, new();

	public delegate TCondition GetAcclConditionByEvent<in TAccl, out TCondition>(TAccl accl);

	/// <summary>
	/// Nested here, so it is a separate type from the same-named delegate in
	/// ISensorIntConditionHelper.
	/// </summary>
	public delegate TCondition GetConditionByEvent<in TEvent, out TCondition>(TEvent @event);
}
