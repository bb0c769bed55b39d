namespace UnityEngine { public class Animator : Behaviour { } }
