/*
 * Replaces the automatic 400 response for invalid model state with a body that flattens every
 * model-state error into one list. The factory installed here builds that body fresh for each
 * failed request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Configurators;

public static class ApiBehaviorOptionsConfigurator
{
    /// <summary>
    /// Transforms validation problems into WG standard REST errors
    /// </summary>
    public static ApiBehaviorOptions UseStandardValidationErrorFormat(this ApiBehaviorOptions options)
    {
        options.InvalidModelStateResponseFactory = context =>
        {
            // Keeps only entries that have errors, and each error becomes its own item; for
            // example, key Reid with message "The Reid field is required." gives "Reid: The Reid
            // field is required."
            var modelErrors = context.ModelState
                .Where(e => e.Value != null && e.Value.Errors.Count > 0)
                .ToList();
            
            var errors = new List<Error>();
            
            if (modelErrors.Any())
            {
                foreach (var (modelName, modelState) in modelErrors)
                {
                    if (modelState != null)
                    {
                        foreach (var modelError in modelState.Errors)
                        {
                            var error = new Error
                            {
                                Status = 400,
                                Message = modelName + ": " + modelError.ErrorMessage
                            };

                            errors.Add(error);
                        }
                    }
                }
            }

            // RequestId is a new random GUID for each response rather than one taken from the
            // incoming request, and Code repeats the HTTP status 400.
            return new BadRequestObjectResult(new
            {
                RequestId = Guid.NewGuid().ToString("D"),
                Status = Status.Failure,
                Code = 400,
                Errors = errors
            });
        };
        
        return options;
    }
}
