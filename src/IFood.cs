/*
 * Something a creature can eat, with its position, its size and checks on whether it is safe.
 */
using UnityEngine;

public interface IFood {
    Food Eat();
    bool IsDangerous(Creature creature);
    bool IsEatable(Creature creature);
    Vector2 GetPosition();
    float GetSize();
}
