/*
 * Returns a created state capture's identifier, which is set once through the constructor and has
 * no setter.
 */
using System;

namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class CreateStateCaptureResponseModel
    {
        public CreateStateCaptureResponseModel(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
