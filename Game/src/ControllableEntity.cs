/*
 * Adds nothing to Entity and exists only as a separate type.
 */
using UnityEngine;

public class ControllableEntity : Entity 
{

}
