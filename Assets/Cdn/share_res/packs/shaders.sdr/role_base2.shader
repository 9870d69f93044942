Shader "obvelor/role_base2"
