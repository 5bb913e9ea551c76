using UnityEngine;

/// <summary>
/// Joins units at their connection points: the unit of the second argument (the one just
/// instantiated) is moved so that its connection point meets the first one. It marks nothing as
/// used and toggles no doors; the callers do.
/// </summary>
public class Connector {

    /// <summary>
    /// Turns the moving exit's room about the vertical axis until that exit faces opposite to the
    /// fixed one (an exit's forward points out of its room), then moves the room so that both
    /// exits stand at the same place. Works from any pose of the moving room.
    /// </summary>
    public void joinExits(Exit fixedExit, Exit movingExit) {
        Transform room = movingExit.transform.root;

        float angle = Heading(-fixedExit.transform.forward) - Heading(movingExit.transform.forward);
        room.rotation = Quaternion.Euler(0, angle, 0) * room.rotation;

        room.position = room.position + (fixedExit.transform.position - movingExit.transform.position);
    }

    /// <summary>
    /// Moves the moving connection's object so that it stands on the fixed connection.
    /// </summary>
    public void joinInnerconnections(Innerconnection fixedConn, Innerconnection movingConn) {
        Transform obj = movingConn.transform.root;
        obj.position = obj.position + (fixedConn.transform.position - movingConn.transform.position);
    }

    // angle of a direction about the vertical axis, in degrees from forward towards right
    private float Heading(Vector3 direction) {
        return (float)System.Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }
}
