Shader "Custom/Character"
