/*
 * Uses the EnemyBase behaviour unchanged, with no overrides.
 */
using UnityEngine;

public class EnemyCommon : EnemyBase
{
    
}
