/*
 * Maps a user's RFID identifier as an EF Core owned type, so it is stored only through its owning
 * entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Models;

[Owned]
public record UserRfidRecord ( 
    [property: Column("pss_user_id")] 
    long UserId, 
    [property: Column("rfid_id")]
    string RfidId) {

    /// <summary>
    /// Navigation to the user or group that UserId refers to.
    /// </summary>
    public UserOrGroupRecord UserOrGroup { get; set; }
};
