/*
 * Resolves a feed processor from a new dependency-injection scope, based on the subscription model
 * type. CreateDefault uses ExternalAgentSubscriptionModel, the only type that has a processor.
 */
using Minotor.Boundary.Agent.Models;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Minotor.Boundary.Agent.Feed
{
public class AgentFeedProcessorFactory
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public AgentFeedProcessorFactory(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public virtual IAgentFeedProcessor CreateDefault()
    {
        return CreateForSubscriptionModelType<ExternalAgentSubscriptionModel>();
    }

    public virtual IAgentFeedProcessor CreateForSubscriptionModelType<T>()
    {
        using var scope = _serviceScopeFactory.CreateScope();

        if (typeof(T) == typeof(ExternalAgentSubscriptionModel))
        {
            return scope.ServiceProvider.GetRequiredService<AgentEventCommandsProcessor>();
        }

        // Any other subscription type throws an ArgumentException that names the type.
        throw new ArgumentException("No Feed Processor defined for Subscription of type " + typeof(T).Name);
    }
}
}
