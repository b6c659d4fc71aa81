/*
 * Holds one game invite: its id, game id, sender name, sender and receiver fbid values, and
 * creation time.
 */
using UnityEngine;
using System;

public class InvitationEntity : MonoBehaviour {

    public int id;
    public string game_id;
    public string sender_name;
    public string sender_fbid;
    public string receiver_fbid;
    public DateTime date_created;
}
